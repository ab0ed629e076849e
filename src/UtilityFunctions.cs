/*
 * Static helpers used across the framework. They cover culture-aware parsing of numbers, colours,
 * rectangles and points through BaseGame.parsingCulture, and the reverse colour formatting. They
 * also cover reflection checks that concrete subclasses of a root type suit XML saving, enum
 * listing and cycling, file lookup in a data directory and then a development directory, and
 * geometry and random helpers. CheckXmlIncludesAllTypes builds on GetEnumerableOfType, and the
 * colour, rectangle and point parsers build on ParseInt.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;

namespace MonoProtoFramework
{
    public static class UtilityFunctions
    {
        public static int GetBiasedRandomNumber(int min, int max, double probabilityPower = 2)
        {
            //we add 1 to the rand number as 
            //for probability power of 2 each diff from the max 100 divide changes by 1 point, so to ensure maximium value of 100, we add 1
            double randomNumber = BaseGame.randgenerator.NextDouble();
            // The uniform draw is raised to probabilityPower, which skews results toward min for
            // powers above 1, then scaled by max - min + 1 and floored. With min 0, max 100, power
            // 2 and a draw of 0.5, 101 * 0.25 = 25.25 gives 25. Since NextDouble stays below 1,
            // the result never exceeds max.
            var result = Math.Floor(min + (max + (1 - min))* (Math.Pow(randomNumber, probabilityPower)));

            return (int)result;
        }

        //xml serialize to include all for timeline events
        public static List<string> GetEnumerableOfType<T>() where T : class
        {

            List<string> listOfTypesFound = new List<string>();
            // Finds non-abstract classes deriving from T at any depth, but only in T's own
            // assembly. It returns their short Name, so same-named types in different namespaces
            // are not told apart.
            IEnumerable<Type> results =
                (from myType in Assembly.GetAssembly(typeof(T)).GetTypes()
                 where myType.IsClass == true
                    && myType.IsAbstract == false
                 && myType.IsSubclassOf(typeof(T))
                 select myType);

            foreach (Type def in results)
            {
                listOfTypesFound.Add(def.Name);
            }
            listOfTypesFound.Sort();

            return listOfTypesFound;
        }
        public static List<string> GetEnumValueList(Type enumFieldType)
        {
            Array enumvalues = enumFieldType.GetEnumValues();
            List<string> enumvaluesasstring = new List<string>();
            foreach (var o in enumvalues)
            {
                enumvaluesasstring.Add(o.ToString());
            }
            return enumvaluesasstring;
        }
        public static string[] GetEnumValues(Type enumFieldType)
        {
            
            Array enumvalues = enumFieldType.GetEnumValues();
            List<string> enumvaluesasstring = new List<string>();
            foreach (var o in enumvalues)
            {
                enumvaluesasstring.Add(o.ToString());
            }
            return enumvaluesasstring.ToArray();
        }

        /// <summary>
        /// Iterator: the values are read only when the result is enumerated, and T must be an enum
        /// or enumeration throws.
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>()
        {
            var enumvals = typeof(T).GetEnumValues();
            foreach (T item in enumvals) // Can yield enums 
            {
                yield return item;
            }
        }

        public static void CheckDefaultConstructorIncludesAllTypes<T>() where T : class
        {
            bool hasmissing = false;
            int missingcount = 0;
            foreach (Type type in Assembly.GetAssembly(typeof(T)).GetTypes().Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(T))))
            {

                // GetConstructors returns only public instance constructors, so a type whose
                // parameterless constructor is not public is reported too.
                if(!type.GetConstructors().Any(t=>t.GetParameters().Count() == 0))
                {
                    BaseGame.RecordError("Type " + type.Name + " has no default constructor so will not be xml save compatible");
                    hasmissing = true;
                    missingcount++;
                }
            }
            // Each offending type has been logged through RecordError, and one banner reports the
            // count.
            if (hasmissing)
            {
                BaseGame.AddBanner("Found "+missingcount+" type(s) with no default constructor, see command output or error list for details", Color.Red);
            }
        }

        public static void CheckXmlIncludesAllTypes<T>() where T : class
        {
            Type rootType = typeof(T);

            HashSet<string> missingtypes = new HashSet<string>(GetEnumerableOfType<T>());

            // Attributes are read with inherit true, so an XmlInclude on a base of T also counts;
            // matching is by short type name.
            object[] atts = rootType.GetCustomAttributes(true);
            for (int i = 0; i < atts.Length; i++)
            {
                if (atts[i] is XmlIncludeAttribute att)
                {
                    //remove from new to do list
                    missingtypes.Remove(att.Type.Name);
                }
            }

            //check we make this relatively obvious too - as we DO skip items in save afterall..
            //one issue with this, this crashes when only partially including data.dll, better move the check for full export into the editor
            if (missingtypes.Count > 0)
            {
                // Any concrete subclass left without an XmlInclude on the root type ends the check
                // here.
                throw new Exception("Not all types have xmlincludes for " + rootType.Name + "!");
            }
        }

        public static T TryGetAttribute<T>(MemberInfo memberInfo, bool allowmissing) where T : Attribute
        {
            T attr = memberInfo.GetCustomAttribute<T>();
            if (attr == null)
            {
                if (allowmissing)
                    return null;
                else
                    throw new Exception("Not found attribute for " + memberInfo.Name);
            }
            return attr;
        }

        public static String GetFilenamePath(string filename, string datadirectory, string devdirectory)
        {
            // The data directory is checked first and wins when both directories hold the file;
            // the returned string still uses backslashes.
            if (System.IO.File.Exists(PlatformPath(datadirectory + "\\" + filename)))
            {
                return (datadirectory + "\\" + filename);
            }
            else if (System.IO.File.Exists(PlatformPath(devdirectory + "\\" + filename)))
            {
                return (devdirectory + "\\" + filename);
            }

            throw new Exception("File not found: " + filename +"\nShould probably be in "+ System.IO.Directory.GetCurrentDirectory()+"\\"+datadirectory + "\nIf you are using a downloaded zip file of the game please check you have correctly extracted all files to the directory structure");
        }

        /// <summary>
        /// Paths are joined with backslashes and assets are looked up by those strings, so a file
        /// is opened through this, which gives the separator of the platform it runs on.
        /// </summary>
        public static string PlatformPath(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }




        public static string ConvertColorToNiceString(Color color)
        {

            // Gives R,G,B,A in decimal, for example 255,128,0,255, the form ParseColor reads back.
            return color.R + "," + color.G + "," + color.B + "," + color.A;
        }

        public static Color ParseColor(string input)
        {
            // Expects at least four comma-separated integers in R,G,B,A order. Fewer throws
            // IndexOutOfRangeException, and extra values are ignored.
            var values = input.Split(',');
            var intvalues = values.Select(item => ParseInt(item)).ToArray();

            return new Color(intvalues[0], intvalues[1], intvalues[2], intvalues[3]);
        }

        public static byte ParseByte(string input)
        {
            return Byte.Parse(input, BaseGame.parsingCulture);
        }

        /// <summary>
        /// On failure, number is set to 0.
        /// </summary>
        public static bool TryParseInt(string input, out int number)
        {
            if (Int32.TryParse(input, NumberStyles.Integer, BaseGame.parsingCulture, out int num))
            {
                number = num;
                return true;
            }
            else
            {
                number = 0;
                return false;
            }
        }

        public static int ParseInt(this string input)
        {
            // Extension method on string; bad input throws FormatException or OverflowException.
            return Int32.Parse(input, BaseGame.parsingCulture);
        }

        public static float ParseFloat(this string input)
        {
            return Single.Parse(input, BaseGame.parsingCulture);
        }

        public static Rectangle ParseRectangle(string input)
        {
            var values = input.Split(',');

            return new Rectangle(UtilityFunctions.ParseInt(values[0]), UtilityFunctions.ParseInt(values[1]), UtilityFunctions.ParseInt(values[2]), UtilityFunctions.ParseInt(values[3]));
        }

        public static double ParseDouble(string input)
        {
            return Double.Parse(input, BaseGame.parsingCulture);
        }

        public static Color ParseColorFromHex(string clipboard)
        {
            // The whole string must parse as a hex int, so a leading # fails, and it needs at
            // least six digits. The first three pairs become red, green and blue, so FF8000 gives
            // 255, 128, 0; any other input yields white.
            if(int.TryParse(clipboard, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int a) && clipboard.Length >= 6)
            {
                return new Color(Int32.Parse(clipboard.Substring(0,2), System.Globalization.NumberStyles.HexNumber), // Hex string to int conversion
                                        Int32.Parse(clipboard.Substring(2,2), System.Globalization.NumberStyles.HexNumber),
        		                       Int32.Parse(clipboard.Substring(4,2), System.Globalization.NumberStyles.HexNumber));
            }
            else
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Treats value as an index into the enum's values and wraps once: with four values, 3 + 1
        /// gives 0 and 0 - 1 gives 3. A delta beyond the count wraps only once, so 0 + 9 gives 5.
        /// </summary>
        public static int AdjustEnum<T>(int value, int delta) where T : IConvertible
        {
            
            var enumvalues = GetEnumValueList(typeof(T));
            if (enumvalues != null)
            {
                value += delta;
                if (value > enumvalues.Count-1)
                {
                    value -= enumvalues.Count;
                }
                else if (value < 0)
                {
                    value += enumvalues.Count;
                }
            }
            return value;
        }

        public static Point ParsePoint(string input, char splitchar = ',')
        {
            var items = input.Split(splitchar);
            // Needs exactly two parts after splitting on splitchar.
            if (items.Length == 2)
            {
                return new Point(ParseInt(items[0]), ParseInt(items[1]));
            }
            throw new Exception("Couldn't convert to point, incorrect number of params");
        }

        public static string PrettyDate(int day)
        {
            // Last two digits of 11, 12 or 13 force th, so 112 gives 112th, while 21 gives 21st
            // and 102 gives 102nd.
            switch (day % 100 >= 11 && day % 100 <= 13 ? 0 : day % 10)
            {
                case 1: return (day + "st");
                case 2: return (day + "nd");
                case 3: return (day + "rd");
                default: return (day + "th");
            }
        }

        //used for circle stuff
        //http://gamedev.stackexchange.com/questions/586/what-is-the-fastest-way-to-work-out-2d-bounding-box-intersection
        public static Vector2 GetIntersectionDepth(this Rectangle rectA, Rectangle rectB)
        {
            // Calculate half sizes.
            float halfWidthA = rectA.Width / 2.0f;
            float halfHeightA = rectA.Height / 2.0f;
            float halfWidthB = rectB.Width / 2.0f;
            float halfHeightB = rectB.Height / 2.0f;

            // Calculate centers.
            Vector2 centerA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
            Vector2 centerB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

            // Calculate current and minimum-non-intersecting distances between centers.
            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            // If we are not intersecting at all, return (0, 0).
            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;

            // Calculate and return intersection depths.
            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            // Signs point the way to push A out of B. A at (0,0,10,10) and B at (6,0,10,10) give X
            // distance -6 and depth -10 + 6 = -4. Equal Y centres give distance 0, which takes the
            // negative branch and yields depth -10. Rectangles that only touch return zero.
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
            return new Vector2(depthX, depthY);
        }

        public static Vector2 GetRandomPositionInBox(Rectangle location)
        {
            // Random.Next(n) returns 0 to n-1, so points can fall on the left and top edges but
            // never on the right or bottom ones.
            return new Vector2(location.X + BaseGame.randgenerator.Next(location.Width), location.Y + BaseGame.randgenerator.Next(location.Height));
        }

        //stack overflow
        public static string GetColorHexValue(Microsoft.Xna.Framework.Color value)
        {
            // BitConverter.ToString on one byte gives two uppercase hex digits, so (255,128,0)
            // becomes FF8000, the form ParseColorFromHex accepts; alpha is dropped.
            return (BitConverter.ToString(new byte[] { value.R }) + BitConverter.ToString(new byte[] { value.G }) + BitConverter.ToString(new byte[] { value.B }));
        }
    }
}
