using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using UnityEngine;

public class CSVParser
{
    public CSVParser() { }

    /// <summary>
    /// Fills each public field of T from the CSV column of the same name, so every field needs a
    /// matching header.
    /// </summary>
    public static List<T> Load<T>(string csvFileName)
    {
        CSVReader csvReader = new CSVReader();

        int record_count = csvReader.Load(csvFileName, System.Text.Encoding.UTF8);
        List<string[]> records = csvReader.mRecords;
        Dictionary<string, int> fields = csvReader.mHeadDict;

        FieldInfo[] fieldInfos = typeof(T).GetFields();

        List<T> entries = new List<T>(record_count);

        for (int i = 0; i < records.Count; i++)
        {
            string[] record = records[i];
            T entry = Activator.CreateInstance<T>();

            foreach (FieldInfo field in fieldInfos)
            {
                // Throws KeyNotFoundException when a field has no column of that name.
                int index = fields[field.Name];
                // Convert.ChangeType parses the text for the field type, e.g. "12" into int 12 and
                // "0.08" into 0.08 whatever the device's culture; text that does not parse throws
                // FormatException.
                field.SetValue(entry, Convert.ChangeType(record[index], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }

            entries.Add(entry);
        }

        return entries;
    }
}
