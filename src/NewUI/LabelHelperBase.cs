/*
 * Supplies an overridable text hook through a static, settable Instance; the base
 * ReplaceInputStrings returns its input unchanged and leaves both lists untouched.
 */
using System.Collections.Generic;

namespace MonoProtoFramework.NewUI {
    public class LabelHelperBase {
        public static LabelHelperBase Instance { get; set; }

        public virtual string ITEM_ICON_PLACEHOLDER { get; set; }

        public virtual string ReplaceInputStrings(string str, ref List<KeyValuePair<int, KeyValuePair<string, string>>> iconReplacements, ref List<UILabel.Instruction> instructions) {
            return str;
        }
    }
}
