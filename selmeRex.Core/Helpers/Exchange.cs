/*
 * Keeps one lazily created shared instance, reached through Data, that holds references to three
 * DataGridView controls, so that other code can reach the same grids.
 */
using DevExpress.Maui.DataGrid;

namespace selmeRex.Core.Helpers
{
    public class Exchange
    {
        private static Exchange _instance;
        public static Exchange Data
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Exchange();
                }
                return _instance;
            }
        }
        public Exchange()
        {
        }

        public DataGridView PaysHistoryDataGridView { get; set; }
        public DataGridView DebtsDataGridView { get; set; }
        public DataGridView CountsDataGridView { get; set; }
    }
}
