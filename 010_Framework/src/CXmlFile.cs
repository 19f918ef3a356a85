using System;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Storage;

namespace Framework
{
	//-------------------------------------------------------------
	//!
	//!  Class for loading a xml file.
	//!
	public class CXmlFile
	{
		//-------------------------------------------------------------
		//!  Constructor for loading a xml file.
		//!  \param fileName The name of the xml file
		//!
		protected CXmlFile( string fileName)
		{
			// The path is relative to the title install folder, so layout files ship with the game
			// data.
			string location = Path.Combine( StorageContainer.TitleLocation, fileName.Replace( '\\', '/' ) );
			mReader = new XmlTextReader( location );
			// No external DTDs or entities are fetched while parsing.
			mReader.XmlResolver = null;
		}

	
		//-------------------------------------------------------------
		//!   Read the content of the xml file.
		//!   \param nodeName The name of the iterator node
		//!
		protected void Read(string nodeName)
		{
			// Every element whose name matches, case-insensitively, is handed to OnReadNode, at
			// any nesting depth, in document order.
			while (mReader.Read()) 
			{
				mReader.MoveToContent();
				if (mReader.NodeType == XmlNodeType.Element &&
					string.Compare(mReader.Name, nodeName, true)==0)
				{
					OnReadNode();
				}
			}

			// The reader is closed after a single pass, so Read can only be called once per
			// instance.
			mReader.Close();
		}
		//-------------------------------------------------------------
		//!  Hook for customized parsing of the xml nodes.
		//!
		protected virtual void OnReadNode()
		{

		}

		//=============================================
		// Helper methods for reading attributes
		//=============================================

		//-------------------------------------------------------------
		//!  Get an attribute as string.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute
		//!
		protected string GetStringAttrib(string attribName)
		{
			return mReader.GetAttribute(attribName);
		}

		//-------------------------------------------------------------
		//!  Get an attribute as integer.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute
		//!
		protected int GetIntAttrib(string attribName)
		{   
			// A missing attribute passes null to XmlConvert, which throws instead of yielding
			// zero.
			return XmlConvert.ToInt32( mReader.GetAttribute( attribName ) );
		}

		//-------------------------------------------------------------
		//!  Get an attribute as float.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute
		//!
		protected float GetFloatAttrib(string attribName)
		{   
			// Unlike the integer reader, a missing float attribute yields 0.
			float value = 0.0f;
			string str = mReader.GetAttribute( attribName );
			if ( str != null)
			{
				value = XmlConvert.ToSingle( str );
			}

			return value;
		}

		//-------------------------------------------------------------
		//!  Get an attribute as boolean.
		//!  \param attribName The name of the attribute
		//!  \param defaultValue Will be used if attribute doesn't exist
		//!  \returns The value of the attribute
		//!
		protected bool GetBoolAttrib(string attribName, bool defaultValue)
		{   
			bool value = defaultValue;
			string str = mReader.GetAttribute( attribName );
			if ( str != null)
			{
				// Only "true" or "yes", in any case, count as true; any other present value, such
				// as "1", gives false rather than the default.
				value = (string.Compare( str, "true", true) == 0 || string.Compare( str, "yes", true)==0);
			}

			return value;
		}

		//-------------------------------------------------------------
		//!  Get an attribute as color.
		//!  The attribute is expected to be in the format "int,int,int"
		//!  with values from 0 to 255.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute as TColor
		//!
		protected TColor GetColorAttrib(string attribName)
		{
			// Defaults to opaque black when fewer than three components are given.
			float r=0,g=0,b=0,a=1;
			string str = mReader.GetAttribute( attribName );
			string[] elements = str.Split(',');
			if ( elements.Length >= 3)
			{
				r = XmlConvert.ToInt32(elements[0]);
				// Components are scaled from 0..255 to 0..1 and clamped; for example "255,128,0"
				// gives roughly 1, 0.502, 0.
				r = CMathUtils.Clamp(r / 255.0f, 0, 1 );

				g = XmlConvert.ToInt32(elements[1]);
				g = CMathUtils.Clamp(g / 255.0f, 0, 1 );

				b = XmlConvert.ToInt32(elements[2]);
				b = CMathUtils.Clamp(b / 255.0f, 0, 1 );

				if (elements.Length > 3)
				{
					// The optional fourth component is alpha; without it alpha stays 1.
					a = XmlConvert.ToInt32(elements[3]);
					a = CMathUtils.Clamp(a / 255.0f, 0, 1 );
				}
			}

			return new TColor(r,g,b,a);
		}

		//-------------------------------------------------------------
		//!  Get an attribute as string list.
		//!  The attribute is expected to be in the format "string,string"
		//!  dividing the list of strings.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute as string list
		//!
		protected string[] GetStringListAttrib(string attribName)
		{
			string str = mReader.GetAttribute( attribName );
			// Items are not trimmed, so "a, b" yields " b" with a leading space.
			return str.Split(',');
		}

		//-------------------------------------------------------------
		//!  Get an attribute as 3d vector.
		//!  The attribute is expected to be in the format "float,float,float"
		//!  representing the 3 components of the vector.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute as TVector3
		//!
		protected TVector3 GetVector3Attrib(string attribName)
		{
			float x=0,y=0,z=0;
			string str = mReader.GetAttribute( attribName );
			string[] elements = str.Split(',');
			// With fewer than three components the vector stays at zero.
			if ( elements.Length >= 3)
			{
				x = XmlConvert.ToSingle(elements[0]);
				y = XmlConvert.ToSingle(elements[1]);
				z = XmlConvert.ToSingle(elements[2]);
			}
			return new TVector3(x,y,z);
		}

		//-------------------------------------------------------------
		//!  Get an attribute as 2d vector.
		//!  The attribute is expected to be in the format "float,float"
		//!  representing the 2 components of the vector.
		//!  \param attribName The name of the attribute
		//!  \returns The value of the attribute as TVector2
		//!
		protected TVector2 GetVector2Attrib(string attribName)
		{
			float x=0,y=0;
			string str = mReader.GetAttribute( attribName );
			string[] elements = str.Split(',');
			// With fewer than two components the vector stays at zero.
			if ( elements.Length >= 2)
			{
				x = XmlConvert.ToSingle(elements[0]);
				y = XmlConvert.ToSingle(elements[1]);
			}
			return new TVector2(x,y);
		}

		XmlTextReader mReader;
	};
}
