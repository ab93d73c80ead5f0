// Stand-in for Pixeye.Unity's [Foldout] inspector attribute: not the plug-in's code; only what the game uses.
using System;

namespace Pixeye.Unity
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FoldoutAttribute : Attribute
    {
        public readonly string name;
        public readonly bool foldEverything;

        public FoldoutAttribute(string name, bool foldEverything = false)
        {
            this.name = name;
            this.foldEverything = foldEverything;
        }
    }
}
