using System;
using System.IO;
using Framework;
using Xunit;

namespace FrameworkTests
{
    public class XmlFileTests
    {
        /// <summary>
        /// Reads the attributes of the "Record" element, though the file spells it "record" and
        /// nests it inside Group.
        /// </summary>
        class CRecordFile : CXmlFile
        {
            public TColor mColor;
            public bool mYes, mOne, mMissing;
            public float mMissingFloat;
            public TVector3 mPos;
            public string[] mList;

            public CRecordFile(string fileName) : base(fileName)
            {
                Read("Record");
            }

            protected override void OnReadNode()
            {
                mColor = GetColorAttrib("Color");
                mYes = GetBoolAttrib("Yes", false);
                mOne = GetBoolAttrib("One", true);
                mMissing = GetBoolAttrib("Missing", true);
                mMissingFloat = GetFloatAttrib("Missing");
                mPos = GetVector3Attrib("Pos");
                mList = GetStringListAttrib("List");
            }
        }

        [Fact]
        public void AttributesAreReadFromAPathWrittenWithBackslashes()
        {
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Content"));
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Content", "record.xml"),
                "<Records><Group><record Color=\"255,128,0\" Yes=\"YES\" One=\"1\" Pos=\"1.5,-2,3\" List=\"01,02\"/></Group></Records>");

            // The relative backslash path has to reach the file written above, or none of the
            // values below would be read.
            CRecordFile file = new CRecordFile("Content\\record.xml");

            // Names match in any case and at any depth; colours scale from 0..255 to 0..1.
            Assert.Equal(1f, file.mColor.GetRed());
            // 128 / 255 is about 0.50196, compared to 5 decimal places.
            Assert.Equal(128 / 255f, file.mColor.GetGreen(), 5);
            Assert.Equal(1f, file.mColor.GetAlpha());
            // "YES" reads as true, so the case of the value is ignored.
            Assert.True(file.mYes);
            // "1" reads as false and overrides the default of true. Only a yes-word counts.
            Assert.False(file.mOne);
            // An absent attribute gives the default that was passed: true for the bool and 0 for
            // the float.
            Assert.True(file.mMissing);
            Assert.Equal(0f, file.mMissingFloat);
            Assert.Equal(-2f, file.mPos.mY);
            Assert.Equal(new[] { "01", "02" }, file.mList);
        }
    }
}
