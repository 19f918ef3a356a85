namespace Framework
{
	//-------------------------------------------------------------
	//!
	//!  Structure for representing spherical or cylindrical coordinates.
	//!
	//!  A spherical coordinate requires 3 components, called yaw, pitch
	//!  and roll. A cylindrical coordinate requires only two components
	//!  and the roll component will be zero.
	//!
	public struct TAngle3
	{
		//-------------------------------------------------------------
		//!  Constructor.
		//!  \param yaw The rotation component of the spherical coordinate
		//!  \param pitch The elevation component of the spherical coordinate
		//!  \param roll The bank component of the spherical coordinate
		//!
		public TAngle3( TAngle yaw, TAngle pitch, TAngle roll )
		{
			// Stores the angles as given; no wrapping or normalisation is done here, so sums and
			// differences may leave the usual range.
			mYaw = yaw;
			mPitch = pitch;
			mRoll = roll;
		}

		//-------------------------------------------------------------
		//!  Constructor.
		//!  \param yaw The rotation component of the spherical coordinate
		//!  \param pitch The elevation component of the spherical coordinate
		//!  \param roll The bank component of the spherical coordinate
		//!  \param degrees True if the components has been expressed in degrees. False for radians
		//!
		public TAngle3( float yaw, float pitch, float roll, bool degrees )
		{
			mYaw = new TAngle( yaw, degrees );
			mPitch = new TAngle( pitch, degrees );
			mRoll = new TAngle( roll, degrees );
		}

		//-------------------------------------------------------------
		//!  Operator + to calculate the addition of two instances of TAngle3.
		//!  \param angle1 The first term of the addition
		//!  \param angle2 The second term of the addition
		//!
		public static TAngle3 operator +(TAngle3 angle1, TAngle3 angle2)
		{
			// Each component is added independently, so the result is a plain per-axis sum and not
			// a composition of two rotations.
			TAngle3 res = new TAngle3( angle1.mYaw + angle2.mYaw, angle1.mPitch+angle2.mPitch, angle1.mRoll+angle2.mRoll);
			return res;
		}

		//-------------------------------------------------------------
		//!  Operator - to calculate the substraction of two instances of TAngle3.
		//!  \param angle1 The first term of the substraction (minuend)
		//!  \param angle2 The second term of the substraction (subtrahend)
		//!
		public static TAngle3 operator -(TAngle3 angle1, TAngle3 angle2)
		{
			// Per-axis difference, not the inverse of a rotation composition.
			TAngle3 res = new TAngle3( angle1.mYaw - angle2.mYaw, angle1.mPitch-angle2.mPitch, angle1.mRoll-angle2.mRoll);
			return res;
		}

		//-------------------------------------------------------------
		//!  Returns the vector that represents where a TAngle3 is looking to.
		//!  \returns The normalized vector of direction
		//!
		public TVector3 GetLookAtDir()
		{
			// The angles are passed to XNA in radians, in yaw, pitch, roll order.
			float yaw = mYaw.ToRadians(false);
			float pitch = mPitch.ToRadians(false);
			float roll = mRoll.ToRadians(false);
			Microsoft.Xna.Framework.Matrix mat = Microsoft.Xna.Framework.Matrix.CreateFromYawPitchRoll( yaw, pitch, roll );
			// The Backward row of the XNA matrix is used as the look direction, so for zero angles
			// this points along positive Z.
			return new TVector3(mat.Backward);
		}

		//-------------------------------------------------------------
		//!  Returns the right vector of the axis system.
		//!  \returns A normalized vector
		//!
		public TVector3 GetRightDir()
		{
			float yaw = mYaw.ToRadians(false);
			float pitch = mPitch.ToRadians(false);
			float roll = mRoll.ToRadians(false);
			Microsoft.Xna.Framework.Matrix mat = Microsoft.Xna.Framework.Matrix.CreateFromYawPitchRoll( yaw, pitch, roll );
			// The Left row of the XNA matrix is returned as the right direction of this axis
			// system.
			return new TVector3(mat.Left);
		}

		public TAngle mYaw;
		public TAngle mPitch;
		public TAngle mRoll;
	};
}
