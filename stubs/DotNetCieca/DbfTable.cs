// Part of the stand-in for DotNetCieca: the dBase III tables that hold each section of an EMS file
// set. Reads every field as trimmed text and fills a section's properties of the same name; writes
// one record from the properties of one or more sections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DotNetCieca
{
    internal static class DbfTable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public static List<Dictionary<string, string>> Read(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int count = BitConverter.ToInt32(data, 4);
            int headerLength = BitConverter.ToUInt16(data, 8);
            int recordLength = BitConverter.ToUInt16(data, 10);

            var fields = new List<KeyValuePair<string, int>>();
            for (int at = 32; data[at] != 0x0D; at += 32)
            {
                string name = Latin1.GetString(data, at, 11).Split('\0')[0].Trim();
                fields.Add(new KeyValuePair<string, int>(name, data[at + 16]));
            }

            var records = new List<Dictionary<string, string>>();
            for (int i = 0; i < count; i++)
            {
                int at = headerLength + i * recordLength;
                if (data[at] == '*')
                {
                    continue;
                }

                var record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                at++;
                foreach (var field in fields)
                {
                    record[field.Key] = Latin1.GetString(data, at, field.Value).Trim();
                    at += field.Value;
                }
                records.Add(record);
            }
            return records;
        }

        public static T Fill<T>(Dictionary<string, string> record) where T : new()
        {
            T section = new T();
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                if (!record.TryGetValue(property.Name, out string text) || (text.Length == 0 && property.PropertyType != typeof(string)))
                {
                    continue;
                }

                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value;
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type == typeof(DateTime))
                {
                    value = DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                }
                else if (type == typeof(bool))
                {
                    value = "TtYy".IndexOf(text[0]) >= 0;
                }
                else
                {
                    value = Convert.ChangeType(decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                }
                property.SetValue(section, value);
            }
            return section;
        }

        public static void Write(string path, params object[] sections)
        {
            var fields = new List<Field>();
            foreach (object section in sections)
            {
                foreach (PropertyInfo property in section.GetType().GetProperties())
                {
                    fields.Add(new Field(property, section));
                }
            }

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                DateTime today = DateTime.Today;
                writer.Write(new byte[] { 3, (byte)(today.Year - 1900), (byte)today.Month, (byte)today.Day });
                writer.Write(1);
                writer.Write((ushort)(32 + 32 * fields.Count + 1));
                writer.Write((ushort)(1 + fields.Sum(x => x.Length)));
                writer.Write(new byte[20]);
                foreach (Field field in fields)
                {
                    byte[] name = new byte[11];
                    Latin1.GetBytes(field.Name, 0, field.Name.Length, name, 0);
                    writer.Write(name);
                    writer.Write((byte)field.Code);
                    writer.Write(new byte[4]);
                    writer.Write((byte)field.Length);
                    writer.Write((byte)field.Decimals);
                    writer.Write(new byte[14]);
                }
                writer.Write((byte)0x0D);
                writer.Write((byte)' ');
                foreach (Field field in fields)
                {
                    writer.Write(Latin1.GetBytes(field.Code == 'N' ? field.Text.PadLeft(field.Length) : field.Text.PadRight(field.Length)));
                }
                writer.Write((byte)0x1A);
            }
        }

        private class Field
        {
            public Field(PropertyInfo property, object section)
            {
                Name = property.Name;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = property.GetValue(section);
                if (type == typeof(DateTime))
                {
                    Code = 'D';
                    Text = value == null ? string.Empty : ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                }
                else if (type == typeof(bool))
                {
                    Code = 'L';
                    Text = (bool)value ? "T" : "F";
                }
                else if (type == typeof(decimal) || type == typeof(int))
                {
                    Code = 'N';
                    Decimals = type == typeof(decimal) ? 2 : 0;
                    Text = ((IFormattable)value).ToString("F" + Decimals, CultureInfo.InvariantCulture);
                }
                else
                {
                    Code = 'C';
                    Text = (string)value ?? string.Empty;
                    Text = Text.Substring(0, Math.Min(Text.Length, 254));
                }
                Length = Code == 'D' ? 8 : Code == 'N' ? 15 : Math.Max(1, Text.Length);
            }

            public string Name { get; }
            public char Code { get; }
            public int Decimals { get; }
            public string Text { get; }
            public int Length { get; }
        }
    }
}
