/*
 * Caches formatted strings for numbers, dates, times, item and trait tags, keys and gamepad
 * buttons in static dictionaries, so repeated requests return the stored string instead of
 * building a new one. Each getter checks its own dictionary and, on a miss, builds the text,
 * stores it and returns the stored copy. SetupLocalisation replaces the season, am/pm and
 * today/tomorrow words and first clears every cache through Reset, so strings built with the old
 * words are not returned afterwards. Init sets the currency prefix for GetCost without clearing
 * anything. GetDate and GetDuration share one StringBuilder and clear it after each use.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;

namespace MonoProtoFramework
{
    public static class StringCache
    {
        /// <summary>
        /// Seasons run 1 to 4; index 0 is never localised.
        /// </summary>
        private static readonly string[] Seasons = new string[] { "Zero", "Spring", "Summer", "Autumn", "Winter" };
        private static string am;
        private static string pm;
        private static string today;
        private static string tomorrow;
        private static string coin;

        private static StringBuilder stringBuilder;

        private static Dictionary<int, string> Ints;
        private static Dictionary<int, string> IntsX;
        private static Dictionary<int, string> XInts;
        private static Dictionary<int, string> ItemTags;
        private static Dictionary<int, string> TraitTags;
        /// <summary>
        /// Keyed by item value and star count together.
        /// </summary>
        private static Dictionary<KeyValuePair<int, int>, string> ItemTagsStars;
        private static Dictionary<int, string> IntsPlus;
        private static Dictionary<int, string> IntsMinus;
        private static Dictionary<int, string> Seconds;
        private static Dictionary<int, string> Ordinals;
        private static Dictionary<int, string> PaddedWithSpace;
        private static Dictionary<int, string> AMorPM;
        /// <summary>
        /// Holds one inner cache per prefix text, so the same number cached under two prefixes does
        /// not collide.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> Prepended;
        private static Dictionary<string, Dictionary<int, string>> Appended;
        private static Dictionary<KeyValuePair<int, int>, string> Dates;
        private static Dictionary<KeyValuePair<int, int>, string> Durations;
        private static Dictionary<KeyValuePair<Type, int>, string> Enums;
        private static Dictionary<char, string> Chars;
        private static Dictionary<Keys, string> KeyNames;
        private static Dictionary<Keys, string> KeyGlyphs;
        private static Dictionary<Buttons, string> ButtonsDic;

        /// <summary>
        /// Builds the dictionaries before the first getter call.
        /// </summary>
        static StringCache() { Reset(); }

        private static void Reset()
        {
            stringBuilder = new StringBuilder();
            Ints = new Dictionary<int, string>();
            IntsPlus = new Dictionary<int, string>();
            IntsX = new Dictionary<int, string>();
            XInts = new Dictionary<int, string>();
            ItemTags = new Dictionary<int, string>();
            ItemTagsStars = new Dictionary<KeyValuePair<int, int>, string>();
            TraitTags = new Dictionary<int, string>();
            IntsMinus = new Dictionary<int, string>();
            KeyNames = new Dictionary<Keys, string>();
            KeyGlyphs = new Dictionary<Keys, string>();
            ButtonsDic = new Dictionary<Buttons, string>();
            Chars = new Dictionary<char, string>();
            Seconds = new Dictionary<int, string>();
            Prepended = new Dictionary<string, Dictionary<int, string>>();
            Appended = new Dictionary<string, Dictionary<int, string>>();
            Dates = new Dictionary<KeyValuePair<int, int>, string>();
            Enums = new Dictionary<KeyValuePair<Type, int>, string>();
            PaddedWithSpace = new Dictionary<int, string>();
            Ordinals = new Dictionary<int, string>();
            AMorPM = new Dictionary<int, string>();
            Durations = new Dictionary<KeyValuePair<int, int>, string>();
        }

        /// <summary>
        /// Needs the keys spring, summer, autumn, winter, am, pm, today and tomorrow, and the
        /// dictionary indexer throws on a missing one. Reset runs first, so caches are cleared even
        /// then.
        /// </summary>
        public static void SetupLocalisation(Dictionary<string, string> dictionary)
        {
            Reset();

            Seasons[1] = dictionary["spring"];
            Seasons[2] = dictionary["summer"];
            Seasons[3] = dictionary["autumn"];
            Seasons[4] = dictionary["winter"];
            am = dictionary["am"];
            pm = dictionary["pm"];
            today = dictionary["today"];
            tomorrow = dictionary["tomorrow"];
        }

        /// <summary>
        /// Caches are not cleared here. Cost strings are cached per prefix, so a new coin text
        /// builds new entries.
        /// </summary>
        public static void Init(string coin) {
            StringCache.coin = coin;
        }

        public static string Get(int value)
        {
            string s;
            if (Ints.TryGetValue(value, out s)) return s;
            else { Ints.Add(value, value.ToString()); return Ints[value]; }
        }

        /// <summary>
        /// Example: ("Lv", 3) gives "Lv3", cached under "Lv".
        /// </summary>
        public static string GetPrepend(string prepend, int value)
        {
            if (!Prepended.ContainsKey(prepend)) Prepended.Add(prepend, new Dictionary<int, string>(16));

            string s;
            if (Prepended[prepend].TryGetValue(value, out s)) return s;
            else { Prepended[prepend].Add(value, prepend + value.ToString()); return Prepended[prepend][value]; }
        }

        public static string GetAppend(int value, string append)
        {
            if (!Appended.ContainsKey(append)) Appended.Add(append, new Dictionary<int, string>(16));

            string s;
            if (Appended[append].TryGetValue(value, out s)) return s;
            else { Appended[append].Add(value, value.ToString() + append); return Appended[append][value]; }
        }

        /// <summary>
        /// A null coin means no prefix, so only the number is returned.
        /// </summary>
        public static string GetCost(int value) { return GetPrepend(coin ?? string.Empty, value); }

        /// <summary>
        /// Turns hours 0 to 23 into 12-hour text with no space: 0 gives "12" + am, 9 gives "9" +
        /// am, 12 gives "12" + pm, 15 gives "3" + pm.
        /// </summary>
        public static string GetTime(int hour)
        {
            string s;
            if (AMorPM.TryGetValue(hour, out s)) return s;
            else
            {
                AMorPM.Add(hour,
                    hour == 0 ? "12" + am :
                    hour < 12 ? string.Format("{0}{1}", hour, am) :
                    hour > 12 ? string.Format("{0}{1}", hour - 12, pm) :
                    "12" + pm);
                return AMorPM[hour];
            }
        }

        /// <summary>
        /// Today and tomorrow become the key pairs (-1, -1) and (-2, -2), so they share one cache
        /// entry each and use the localised words. Day 14 is treated as the last day of a season,
        /// so day 1 of the next season, or of spring after winter, counts as tomorrow.
        /// </summary>
        public static string GetDate(int date, int season, int? todayDate = null, int? todaySeason = null, bool useTodayTomorrow = true)
        {
            if (useTodayTomorrow && todayDate.HasValue && todaySeason.HasValue)
            {
                if (date == todayDate.Value && season == todaySeason.Value) { date = -1; season = -1; }
                if (date == todayDate.Value + 1 && season == todaySeason.Value) { date = -2; season = -2; }
                if (date == 1 && todayDate.Value == 14
                    && (season == todaySeason.Value + 1 || (season == 1 && todaySeason.Value == 4)))
                { date = -2; season = -2; }
            }

            // Any other date is cached per (date, season). Example: (3, 2) gives the ordinal
            // "3rd", a space and Seasons[2].
            string s; var key = new KeyValuePair<int, int>(date, season);
            if (Dates.TryGetValue(key, out s)) return s;
            else
            {
                if (date == -1 && season == -1) Dates.Add(key, today);
                else if (date == -2 && season == -2) Dates.Add(key, tomorrow);
                else { stringBuilder.Append(GetOrdinal(date)); stringBuilder.Append(" "); stringBuilder.Append(Seasons[season]); Dates.Add(key, stringBuilder.ToString()); stringBuilder.Clear(); }
                return Dates[key];
            }
        }

        /// <summary>
        /// When the last two digits are 11, 12 or 13, the suffix is "th"; otherwise the last digit
        /// decides. Example: 112 gives "112th", 22 gives "22nd", 40 gives "40th".
        /// </summary>
        public static string GetOrdinal(int value)
        {
            string s;
            if (Ordinals.TryGetValue(value, out s)) return s;
            else
            {
                var valS = value.ToString();

                var ordinal = string.Empty;
                if (valS.Length > 1)
                {
                    switch (valS.Substring(valS.Length - 2, 2))
                    {
                        case "11":
                        case "12":
                        case "13":
                            ordinal = string.Format("{0}th", value);
                            break;
                    }
                }

                if (ordinal.Length == 0)
                {
                    switch (value.ToString().Last())
                    {
                        case '1':
                            ordinal = string.Format("{0}st", value);
                            break;
                        case '2':
                            ordinal = string.Format("{0}nd", value);
                            break;
                        case '3':
                            ordinal = string.Format("{0}rd", value);
                            break;
                        default:
                            ordinal = string.Format("{0}th", value);
                            break;
                    }
                }

                Ordinals.Add(value, ordinal);
                return Ordinals[value];
            }
        }

        /// <summary>
        /// Adds one space on each side, so 7 gives " 7 ".
        /// </summary>
        public static string GetPaddedWithSpace(int value)
        {
            string s;
            if (PaddedWithSpace.TryGetValue(value, out s)) return s;
            else { PaddedWithSpace.Add(value, " " + value.ToString() + " "); return PaddedWithSpace[value]; }
        }

        /// <summary>
        /// Zero and positive values get a plus sign ("+0", "+5"); negatives keep their own minus
        /// sign.
        /// </summary>
        public static string GetPlus(int value)
        {
            string s;
            if (IntsPlus.TryGetValue(value, out s)) return s;
            else
            {
                if (value < 0) IntsPlus.Add(value, value.ToString());
                else IntsPlus.Add(value, "+" + value.ToString());
                return IntsPlus[value];
            }
        }

        /// <summary>
        /// Only minutes below 10 get a leading zero, so (2, 5) gives "2:05" and (12, 30) gives
        /// "12:30".
        /// </summary>
        public static string GetDuration(int hour, int minute)
        {
            string s;
            if (Durations.TryGetValue(new KeyValuePair<int, int>(hour, minute), out s)) return s;
            else
            {
                stringBuilder.Append(hour); stringBuilder.Append(":");
                if (minute < 10) stringBuilder.Append("0");
                stringBuilder.Append(minute);
                Durations.Add(new KeyValuePair<int, int>(hour, minute), stringBuilder.ToString()); stringBuilder.Clear();
                return Durations[new KeyValuePair<int, int>(hour, minute)];
            }
        }

        /// <summary>
        /// Uses two caches because one value has two forms: 3 gives "x3" by default and "3x" when
        /// xAfterNumber is set.
        /// </summary>
        public static string GetX(int value, bool xAfterNumber = false)
        {
            string s;
            if (!xAfterNumber)
            {
                if (IntsX.TryGetValue(value, out s)) return s;
                else { IntsX.Add(value, "x" + value.ToString()); return IntsX[value]; }
            }
            else
            {
                if (XInts.TryGetValue(value, out s)) return s;
                else { XInts.Add(value, value.ToString() + "x"); return XInts[value]; }
            }
        }

        /// <summary>
        /// With stars, a colon and one glyph for counts 1 to 5 come before the closing bracket;
        /// other counts add no glyph. Without stars the tag is just the item value in brackets.
        /// </summary>
        public static string GetItemTag(int value, int? stars = null)
        {
            string s;
            if (stars != null)
            {
                var key = new KeyValuePair<int, int>(value, stars.Value);
                if (ItemTagsStars.TryGetValue(key, out s)) return s;
                else
                {
                    var val = "<item:" + value.ToString() + ":";
                    switch (stars.Value)
                    {
                        case 1:
                            val += "☆";
                            break;
                        case 2:
                            val += "☇";
                            break;
                        case 3:
                            val += "☈";
                            break;
                        case 4:
                            val += "☉";
                            break;
                        case 5:
                            val += "☊";
                            break;
                    }

                    val += ">";
                    ItemTagsStars.Add(key, val);
                    return ItemTagsStars[key];
                }
            }
            else
            {
                if (ItemTags.TryGetValue(value, out s)) return s;
                else { ItemTags.Add(value, "<item:" + value.ToString() + ">"); return ItemTags[value]; }
            }
        }

        public static string GetTraitTag(int itemTrait)
        {
            string s;
            if (TraitTags.TryGetValue(itemTrait, out s)) return s;
            else { TraitTags.Add(itemTrait, "<trait:" + itemTrait.ToString() + ">"); return TraitTags[itemTrait]; }
        }

        public static string Get(char value)
        {
            string s;
            if (Chars.TryGetValue(value, out s)) return s;
            else { Chars.Add(value, value.ToString()); return Chars[value]; }
        }

        /// <summary>
        /// The glyph text comes from TextDraw.GetKeyCode and is cached per key.
        /// </summary>
        public static string GetKeyIcon(Keys value)
        {
            string s;
            if (KeyGlyphs.TryGetValue(value, out s)) return s;
            else { KeyGlyphs.Add(value, TextDraw.GetKeyCode(value)); return KeyGlyphs[value]; }
        }

        /// <summary>
        /// Digit keys and a few punctuation keys map to their printed character; every other key
        /// uses its enum name.
        /// </summary>
        public static string GetKeyName(Keys value)
        {
            string s;
            if (KeyNames.TryGetValue(value, out s)) return s;
            else
            {
                switch (value)
                {
                    case Keys.Tab: KeyNames.Add(value, "Tab"); break;
                    case Keys.D1: KeyNames.Add(value, "1"); break;
                    case Keys.D2: KeyNames.Add(value, "2"); break;
                    case Keys.D3: KeyNames.Add(value, "3"); break;
                    case Keys.D4: KeyNames.Add(value, "4"); break;
                    case Keys.D5: KeyNames.Add(value, "5"); break;
                    case Keys.D6: KeyNames.Add(value, "6"); break;
                    case Keys.D7: KeyNames.Add(value, "7"); break;
                    case Keys.D8: KeyNames.Add(value, "8"); break;
                    case Keys.D9: KeyNames.Add(value, "9"); break;
                    case Keys.D0: KeyNames.Add(value, "0"); break;
                    case Keys.OemMinus: KeyNames.Add(value, "-"); break;
                    case Keys.OemComma: KeyNames.Add(value, ","); break;
                    case Keys.OemPeriod: KeyNames.Add(value, "."); break;
                    default: KeyNames.Add(value, value.ToString()); break;
                }
                return KeyNames[value];
            }
        }

        /// <summary>
        /// Shares ButtonsDic and the builder with GetButtonForFont, so both return the same cached
        /// string.
        /// </summary>
        public static string Get(Buttons value)
        {
            string s;
            if (ButtonsDic.TryGetValue(value, out s)) return s;
            else { ButtonsDic.Add(value, TextDraw.GetButtonCode(value)); return ButtonsDic[value]; }
        }

        /// <summary>
        /// Pads single digits to two places, so 7 gives "07". Values of 10 or more are passed to
        /// Get and share the plain integer cache.
        /// </summary>
        public static string GetSecond(int value)
        {
            if (value >= 10) return Get(value);
            else
            {
                string s;
                if (Seconds.TryGetValue(value, out s)) return s;
                else { Seconds.Add(value, "0" + value.ToString()); return Seconds[value]; }
            }
        }

        public static string GetButtonForFont(Buttons button)
        {
            string s;
            if (ButtonsDic.TryGetValue(button, out s)) return s;
            else { ButtonsDic.Add(button, TextDraw.GetButtonCode(button)); return ButtonsDic[button]; }
        }
    }
}
