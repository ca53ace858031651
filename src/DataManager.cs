/*
 * Describes a table schema as plain data: a DataTableDef holds a table name and a list of
 * TableField entries. Each field has a name, a type code ("T", "I" or "F") and a primary flag. A
 * new field defaults to text and "N".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;

using Mono.Data.Sqlite;

namespace priroVan
{
    public class TableField
    {
        public string Name;
        public string Type; // T - Text, I - Integer, F - Float
        public string Primary;

        public TableField()
        {
            Name = "";
            Type = "T";
            Primary = "N";
        }
    }
    public class DataTableDef
    {
        public string Name;
        public List<TableField> Fields;

        public DataTableDef()
        {
            Name = "";
            Fields = new List<TableField>();
        }
    }

}
