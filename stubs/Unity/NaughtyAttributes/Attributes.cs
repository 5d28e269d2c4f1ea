// Stand-in for NaughtyAttributes (inspector attributes package): the attributes the project puts on fields; they do nothing at run time.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition)
        {
        }
    }
}
