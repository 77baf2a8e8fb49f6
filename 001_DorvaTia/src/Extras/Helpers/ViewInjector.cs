using Xamarin.Forms;

namespace DorvaTia.Extras.Helpers
{
    public static class ViewInjector
    {
        /// <summary>
        /// Lays the view over the whole grid, spanning every row and column.
        /// </summary>
        public static void InjectView(this Grid grid, View view)
        {
            Grid.SetRowSpan(view, System.Math.Max(1, grid.RowDefinitions.Count));
            Grid.SetColumnSpan(view, System.Math.Max(1, grid.ColumnDefinitions.Count));
            grid.Children.Add(view);
        }
    }
}
