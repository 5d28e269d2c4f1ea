/*
 * Builds a RemoteConfigDto subclass from a string-to-string map by setting each property that
 * carries ConfigFieldAttribute from the entry under its key. The text is converted by the
 * property's type. Vector2 reads '(x;y)' text, float and double accept a comma or a point as the
 * decimal mark, enums parse by name, and any other type goes through Convert.ChangeType. A missing
 * key or a failed conversion is logged, and that property keeps its default, so one bad field does
 * not stop the others from being filled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Core.Utils;
using UnityEngine;

namespace Core.Configs
{
    public static class ConfigParserUtil
    {
        public static T ParseConfig<T>(Dictionary<string, string> data, string id) where T : RemoteConfigDto, new()
        {
            // Id is taken from the argument rather than from the data map.
            var config = new T { Id = id };

            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                // Properties without the attribute are ignored entirely, including inherited ones
                // that lack it.
                var attribute = (ConfigFieldAttribute)Attribute.GetCustomAttribute(property, typeof(ConfigFieldAttribute));

                if (attribute != null)
                {
                    string fieldName = attribute.FieldName;

                    // Skips the Id key so a value in the data cannot override the id passed in.
                    if (fieldName == nameof(RemoteConfigDto.Id)) continue;

                    if (data.TryGetValue(fieldName, out var value))
                    {
                        try
                        {
                            object convertedValue = null;

                            if (property.PropertyType == typeof(Vector2))
                            {
                                convertedValue = ParseVector2(value);
                            }
                            else if (property.PropertyType == typeof(float) || property.PropertyType == typeof(double))
                            {
                                // Turns "1,5" into "1.5", which the invariant culture then parses
                                // as 1.5.
                                value = value.Replace(',', '.');
                                convertedValue = Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
                            }
                            else if (property.PropertyType.IsEnum)
                            {
                                // Matches enum member names case-sensitively, and also accepts a
                                // numeric string.
                                convertedValue = Enum.Parse(property.PropertyType, value);
                            }
                            else
                            {
                                convertedValue = Convert.ChangeType(value, property.PropertyType);
                            }

                            // Any exception from conversion or from setting the value, including
                            // one thrown inside ParseVector2, lands in the catch below.
                            property.SetValue(config, convertedValue);
                        }
                        catch (Exception ex)
                        {
                            CustomDebug.Error($"Error converting value '{value}' to {property.PropertyType} for '{fieldName}': {ex.Message}");
                        }
                    }
                    else
                    {
                        CustomDebug.Error($"Key '{fieldName}' not found in data for ID '{id}'.");
                    }
                }
            }

            return config;
        }
        
        /// <summary>
        /// Example: "(1,5;2)" is trimmed to "1,5;2" and split into "1,5" and "2", which gives (1.5,
        /// 2).
        /// </summary>
        private static Vector2 ParseVector2(string input)
        {
            input = input.Trim('(', ')');
            var parts = input.Split(';');

            // Only logs here; with a single part, reading parts[1] throws, and ParseConfig's catch
            // reports it, while with more than two parts only the first two are used.
            if (parts.Length != 2)
            {
                CustomDebug.Error("Invalid Vector2 format. Expected format: '(x;y)'");
            }

            float x = float.Parse(parts[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            float y = float.Parse(parts[1].Replace(',', '.'), CultureInfo.InvariantCulture);

            return new Vector2(x, y);
        }
    }
}
