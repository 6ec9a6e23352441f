/*
 * Converts lists of T to and from semicolon-separated text whose first line is a header of
 * property names. The constructor reads the CSVSerializable attributes once and places each marked
 * property at the slot given by its OrderNum. That one array fixes the column order for the
 * header, for writing and for reading. Deserialize checks the first line against the header it
 * would write itself, so text can only be read back with the same T and the same marked
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IxvoNix.Core.DataIO.FileHandlers.CSV
{
    public class CSVSerializer<T> where T : class, new()
    {
        private const string SEPARATOR = ";";
        /// <summary>
        /// This array is indexed by OrderNum, so a slot's position is its column position.
        /// </summary>
        private readonly (PropertyInfo Prop, CSVSerializable Attr)[] _orderedPropertiesToSerialize;

        public CSVSerializer()
        {
            // The class itself must carry the attribute, in addition to its properties.
            var serializable = typeof(T).GetCustomAttribute<CSVSerializable>();
            if (serializable == null)
            {
                throw new ArgumentException("Input class is not csv serializable");
            }

            var serializableProperties = typeof(T)
                .GetProperties()
                .Where(prop => prop.IsDefined(typeof(CSVSerializable)));
            if (serializableProperties.Count() == 0)
            {
                throw new ArgumentException("There is nothing to serialize in input class");
            }

            // The length is the highest OrderNum plus one, so orders 0, 1 and 2 give three
            // columns. If two properties share an OrderNum, the one enumerated later replaces the
            // other in its slot.
            var orderedToSerialize = new(PropertyInfo, CSVSerializable)[serializableProperties.Max(x => x.GetCustomAttribute<CSVSerializable>().OrderNum) + 1];
            foreach (var prop in serializableProperties)
            {
                var attr = prop.GetCustomAttribute<CSVSerializable>();
                orderedToSerialize[attr.OrderNum] = (prop, attr);
            }

            _orderedPropertiesToSerialize = orderedToSerialize;
        }

        public string Serialize(IEnumerable<T> listOfObjects)
        {
            if (listOfObjects == null)
            {
                throw new ArgumentNullException("Cannot serialize null collection");
            }

            // The header is always written, so an empty list serializes to the header line alone.
            string serializedList = ConstructHeader();
            string serializedObjects = ConstructSerializedList(listOfObjects);

            return serializedList + serializedObjects;
        }

        public List<T> Deserialize(string serializedList)
        {
            var serializedObjects = GetSerializedObjects(serializedList);
            // ToList runs the lazy parser at once, so any conversion error is thrown from
            // Deserialize.
            return ConstructDeserializedList(serializedObjects).ToList();
        }

        private IEnumerable<T> ConstructDeserializedList(IEnumerable<string> serializedObjects)
        {
            foreach (string serializedObject in serializedObjects)
            {
                // A quoted value keeps its semicolons: each field is a quoted value or runs to the
                // next separator.
                string[] serializedProperties = Regex.Matches(serializedObject, "(?<=^|;)(\"(?:[^\"]|\"\")*\"|[^;]*)").Cast<Match>().Select(m => m.Value).ToArray();

                PropertyInfo[] properties = _orderedPropertiesToSerialize.Select(x => x.Prop).ToArray();
                T obj = new T();
                // A line whose field count differs from the column count still yields an object,
                // with every property left at its default value.
                if (serializedProperties.Length == properties.Length)
                {
                    for (int i = 0; i < serializedProperties.Length; i++)
                    {
                        object value = null;
                        if (properties[i].PropertyType == typeof(string))
                        {
                            value = DeserializeStringValue(serializedProperties[i]);
                        }
                        else if (properties[i].PropertyType.BaseType == typeof(Enum))
                        {
                            value = DeserializeEnumValue(serializedProperties[i]);
                        }
                        else
                        {
                            // A Nullable<X> property is converted as X, except that an empty field
                            // gives null. An empty field on a non-nullable int reaches
                            // Convert.ChangeType and throws a FormatException.
                            Type targetType = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                            string format = _orderedPropertiesToSerialize[i].Attr.Format;
                            if (string.IsNullOrEmpty(serializedProperties[i]) && targetType != properties[i].PropertyType)
                            {
                                value = null;
                            }
                            else if (targetType == typeof(DateTime) && !string.IsNullOrWhiteSpace(format))
                            {
                                // DateTime.ParseExact uses the same Format as writing does, and
                                // the null provider means the current culture.
                                value = DateTime.ParseExact(serializedProperties[i], format, null);
                            }
                            else
                            {
                                value = Convert.ChangeType(serializedProperties[i], targetType);
                            }
                        }
                        properties[i].SetValue(obj, value);
                    }
                }
                // Objects are yielded one at a time, so each line is parsed only when it is
                // enumerated.
                yield return obj;
            }
        }

        private IEnumerable<string> GetSerializedObjects(string serializedList)
        {
            if(string.IsNullOrEmpty(serializedList))
            {
                throw new ArgumentException("String to deserialize is null or empty");
            }

            // Lines are split on the platform's Environment.NewLine, and blank lines are dropped.
            string[] serializedLines = serializedList.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            string header = serializedLines[0];
            string expectedHeader = ConstructHeader();
            // ConstructHeader ends with a newline, so one is appended before comparing. A header
            // with renamed, reordered or extra columns throws.
            if (string.Compare(header + Environment.NewLine, expectedHeader) != 0)
            {
                throw new ArgumentException("Invalid file header");
            }

            return serializedLines.Skip(1);
        }

        private string ConstructSerializedList(IEnumerable<T> listOfObjects)
        {
            string serializedList = string.Empty;

            foreach (var obj in listOfObjects)
            {
                string serializedObject = string.Empty;
                foreach ((PropertyInfo prop, CSVSerializable attribute) in _orderedPropertiesToSerialize)
                {
                    object value = prop.GetValue(obj);
                    string serializedValue = string.Empty;
                    switch (value)
                    {
                        case string stringValue:
                            serializedValue = SerializeStringValue(stringValue);
                            break;
                        case Enum enumValue:
                            serializedValue = SerializeEnumValue(enumValue);
                            break;
                        case DateTime dt:
                            // A DateTime without a Format is written with the default ToString,
                            // which depends on the current culture.
                            serializedValue = string.IsNullOrWhiteSpace(attribute.Format) ? dt.ToString() : dt.ToString(attribute.Format);
                            break;
                        default:
                            // A null value becomes an empty field, and other types are written
                            // with ToString.
                            serializedValue = value?.ToString() ?? string.Empty;
                            break;
                    }
                    serializedObject += serializedValue + SEPARATOR;
                }
                // Only the final separator is removed, so empty trailing values keep their fields.
                serializedList += serializedObject.Substring(0, serializedObject.Length - SEPARATOR.Length) + Environment.NewLine;
            }

            return serializedList;
        }

        private string ConstructHeader()
        {
            string serializedHeader = string.Empty;
            foreach ((PropertyInfo Prop, CSVSerializable Attr) in _orderedPropertiesToSerialize)
            {
                serializedHeader += Prop.Name + SEPARATOR;
            }
            // Property names cannot contain ';', so TrimEnd removes only the final separator. For
            // example, properties Id and Name give "Id;Name" followed by a newline.
            return serializedHeader.TrimEnd(SEPARATOR.ToCharArray()) + Environment.NewLine;
        }

        private string SerializeStringValue(string value)
        {
            // A value holding the separator or a quote is quoted, with its quotes doubled.
            if (value != null && (value.Contains(SEPARATOR) || value.Contains("\"")))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            // A null string is written as an empty field.
            return value ?? "";
        }

        private string SerializeEnumValue(Enum value)
        {
            // An enum is written as its integer value, so a member with value 2 gives "2"; a value
            // outside the int range makes Convert.ToInt32 throw an OverflowException.
            return string.Format("{0}",Convert.ToInt32(value));
        }

        private string DeserializeStringValue(string value)
        {
            // Only a field that both starts and ends with a quote is unquoted, with its doubled
            // quotes undone: "a;""b""" gives a;"b. A lone quote character is left as it is.
            if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
                return value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
            return value;
        }

        private int DeserializeEnumValue(string value)
        {
            // Int32.Parse throws on empty or non-numeric text.
            return Int32.Parse(value);
        }
    }
}
