namespace Framework.Input
{
	//-------------------------------------------------------------
	//!
	//!  Class representing a group of keys and pad buttons.
	//!  This is used for setting together a key and the corresponding
	//!  pad button. This way, the same check can be done for both types.
	//!
	internal class CActionGroup
	{
		//-------------------------------------------------------------
		//!  Constructor.
		//!
		//!
		internal CActionGroup()
		{
			// Groups start disabled until Enable(true) is called.
			mActions = new CArray<TAction>();
			mEnabled = false;
		}

		//----------------------------------------------------------------
		//!  Add a new action into the group.
		//!  \param action The action to add to the group
		//!
		internal void AddAction( TAction action )
		{
			mActions.Add( action );
		}

		//----------------------------------------------------------------
		//!  Get the number of entries in the group.
		//!  \returns The number of entries in the group
		//!
		internal int Size()
		{
			return mActions.Size();
		}

		//----------------------------------------------------------------
		//!  Get an action from the group by index.
		//!  \param index The index to check.
		//!  \returns The contents of the group for checking
		//!
		internal TAction Get( int index )
		{
			return mActions.Get( index );
		}

		//----------------------------------------------------------------
		//!  Enables/disables the group.
		//!  \param enable True to enable, false to disable
		//!
		internal void Enable( bool enable )
		{
			mEnabled = enable;
		}

		//----------------------------------------------------------------
		//!  Query if the group is enabled.
		//!  \returns True if enabled, false otherwise
		//!
		internal bool IsEnabled()
		{
			return mEnabled;
		}

		//----------------------------------------------------------------
		//!  Removes all the actions from the group.
		//!
		internal void Clear()
		{
			mActions.Clear();
		}

		CArray<TAction> mActions;
		bool mEnabled;
	};

}
