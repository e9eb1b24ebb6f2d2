using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using IXVEVO.Vision.MgrInf.DBCom;

namespace IXVEVO.Vision.MgrInf
{
    /// <summary>
    /// Runs queries through a database provider.
    /// </summary>
    public class DataManager
    {
        private static readonly string[] Operators = { ">=", "<=", "<>", "!=", "=", ">", "<" };
        private readonly IDataBaseProvider provider;

        /// <summary>
        /// A manager of the provider's database.
        /// </summary>
        public DataManager(IDataBaseProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Runs query with a WHERE clause of the conditions, bound as parameters. A condition's
        /// value is a value to equal, or text that starts with an operator, such as "&gt;=0".
        /// The conditions must all hold, or any one of them with matchAny.
        /// </summary>
        public List<DataRow> GetInformationData(string query, Dictionary<string, object> condition, bool matchAny)
        {
            using (DbConnection connection = provider.OpenConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                List<string> clauses = new List<string>();
                foreach (KeyValuePair<string, object> item in condition)
                {
                    string op = "=";
                    object value = item.Value;
                    string text = value as string;
                    if (text != null)
                    {
                        foreach (string candidate in Operators)
                        {
                            if (text.StartsWith(candidate))
                            {
                                op = candidate;
                                value = text.Substring(candidate.Length);
                                break;
                            }
                        }
                    }
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + clauses.Count;
                    parameter.Value = value;
                    command.Parameters.Add(parameter);
                    clauses.Add(item.Key + " " + op + " " + parameter.ParameterName);
                }
                command.CommandText = clauses.Count == 0 ? query : query + " WHERE " + string.Join(matchAny ? " OR " : " AND ", clauses);

                DataTable table = new DataTable();
                List<DataRow> rows = new List<DataRow>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(table.Rows.Add(values));
                    }
                }
                return rows;
            }
        }
    }
}
