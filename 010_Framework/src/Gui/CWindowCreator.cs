using System;
using Microsoft.Xna.Framework;

namespace Framework.Gui
{
	//-------------------------------------------------------------
	//!
	//!  Class to store callbacks for creating custom window controls.
	//!
	public class CWindowCreator
	{
		//-------------------------------------------------------------
		//!  Type representing a callback for window creation. This
		//!  is stored in a table to search later according to type.
		//!  \param name The name of the window
		//!  \param rect The position and size of the window
		//!  \param renderOrder The rendering order of the window
		//!  \returns An instance of the window created
		//!
		public delegate CWindow CreationCallback( string name, Rectangle rect, int renderOrder);

		//-------------------------------------------------------------
		//!  Constructor
		//!
		internal CWindowCreator()
		{
			// Maps a Type string from the layout file to the factory that builds that custom
			// window.
			mDict = new CDictionary<string, CreationCallback>();
		}

		//-------------------------------------------------------------
		//!  Add a callback into the table to search later.
		//!  \param windowType The type of the window
		//!  \param callback The callback for creating this type of window
		//!
		internal void AddCallback( string windowType, CreationCallback callback)
		{
			// Registers a factory for one Type string; lookups elsewhere compare the Type name
			// exactly as it is passed in.
			mDict.Add( windowType, callback );
		}

		//-------------------------------------------------------------
		//!  Get a callback instance using a string as key.
		//!  \param windowType The type of the window
		//!  \returns The callback or null if doesn't exist
		//!
		internal CreationCallback GetCallback( string windowType )
		{
			CreationCallback callback=null;
			// Leaves the callback null when no factory is registered, which the loader treats as
			// "skip this node".
			mDict.Get( windowType, out callback );
			return callback;
		}

		CDictionary<string, CreationCallback> mDict;
	};
}
