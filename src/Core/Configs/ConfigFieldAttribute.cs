/*
 * Marks a property with the data key that ConfigParserUtil.ParseConfig reads its value from.
 * Preserve keeps Unity code stripping from removing the attribute.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace Core.Configs
{
    [AttributeUsage(AttributeTargets.Property)]
    [Preserve]
    public class ConfigFieldAttribute : Attribute
    {
        public string FieldName { get; }

        public ConfigFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }
}
