// Stand-in for the host SDK's dataset: named columns and rows of values.
using System.Collections.Generic;

namespace AutoMate.Plugins.Types
{
    public class DataSet
    {
        public DataSet(string[] columns)
        {
            Columns = columns;
            Rows = new List<object[]>();
        }

        public string[] Columns { get; private set; }

        public List<object[]> Rows { get; private set; }

        public object[] CreateRow(params object[] values)
        {
            if (values.Length != Columns.Length) throw new DatasetPopulationException();
            return values;
        }
    }
}
