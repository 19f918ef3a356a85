/*
 * Reads an SVG file element by element and turns every path element into a spline on a flat ground
 * plane, then returns the splines ordered by section count, most first. The svg element's width
 * and height are stored as they are read, and they both size each spline and mirror each path's
 * coordinates. A path that comes before the svg element therefore sees 0 for both. Each path's d
 * attribute goes to ParseSVGData, whose first M starts the spline's construction, and
 * EndConstruction closes it afterwards.
 */
using System;

using System.Xml;

using Framework;

namespace Framework
{
    public static class CBezierSplineLoader
    {
        public static CArray<CBezierSpline> LoadSVG(string fileName)
        {
            CArray<CBezierSpline> splineList = new CArray<CBezierSpline>();

            XmlTextReader reader = new XmlTextReader(fileName);
            // With no resolver set, external resources that the document refers to are not
            // fetched.
            reader.XmlResolver = null;
            int svgWidth = 0;
            int svgHeight = 0;
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;

                if (nType == XmlNodeType.Element)
                {
                    if (reader.Name == "svg")
                    {
                        svgWidth = XmlConvert.ToInt32(reader.GetAttribute("width"));
                        svgHeight = XmlConvert.ToInt32(reader.GetAttribute("height"));
                    }
                    else if (reader.Name == "path")
                    {
                        CBezierSpline spline = new CBezierSpline(svgWidth, svgHeight);

                        string data = reader.GetAttribute("d");
                        ParseSVGData(data, spline, svgWidth, svgHeight);

                        spline.EndConstruction();

                        // SetLabel is skipped when the prefixed label attribute is missing or
                        // empty.
                        string label = reader.GetAttribute("inkscape:label");
                        if (string.IsNullOrEmpty(label) == false)
                        {
                            spline.SetLabel(label);
                        }

                        splineList.Add(spline);
                    }
                }
            }

            reader.Close();

            //order by number of sections (longer goes first)
            splineList.Sort(CompareSpline);

            return splineList;
        }

        /// <summary>
        /// The d string is split on commas and spaces. A token that is exactly M, L or C reads the
        /// next 2, 2 or 6 tokens as numbers, and any other token is skipped. Each SVG point (x, y)
        /// becomes (width - x, 0, height - y), so with width 800 and height 600 the point 100,50
        /// becomes (700, 0, 550).
        /// </summary>
        private static void ParseSVGData(string data, CBezierSpline spline, int width, int height)
        {
            string[] dataParts = data.Split(new char[] {',',' '});
            int index = 0;
            while(index < dataParts.Length)
            {
                string curentChar = dataParts[index++];
                switch(curentChar)
                {
                    case "M":
                    {
                        float first = XmlConvert.ToSingle(dataParts[index++]);
                        float second = XmlConvert.ToSingle(dataParts[index++]);
                        spline.BeginConstruction(width-first, 0, height-second);
                        break;
                    }

                    case "L":
                    {
                        float first = XmlConvert.ToSingle(dataParts[index++]);
                        float second = XmlConvert.ToSingle(dataParts[index++]);
                        spline.AddLine(new TVector3(width-first,0,height-second));
                        break;
                    }

                    case "C":
                    {
                        float first = XmlConvert.ToSingle(dataParts[index++]);
                        float second = XmlConvert.ToSingle(dataParts[index++]);
                        float third = XmlConvert.ToSingle(dataParts[index++]);
                        float fourth = XmlConvert.ToSingle(dataParts[index++]);
                        float fifth = XmlConvert.ToSingle(dataParts[index++]);
                        float sixth = XmlConvert.ToSingle(dataParts[index++]);

                        spline.AddCurve(new TVector3(width-first,0,height-second), 
                                        new TVector3(width-third,0,height-fourth), 
                                        new TVector3(width-fifth,0,height-sixth));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a negative value when spline1 has more sections (5 against 3 gives -2), which
        /// sorts longer splines first.
        /// </summary>
        private static int CompareSpline(CBezierSpline spline1, CBezierSpline spline2)
        {
            return spline2.GetSectionCount() - spline1.GetSectionCount();
        }
    }
}
