using System.Collections.ObjectModel;

namespace MapInfo.MiPro.Samples
{
    /// <summary>
    /// A list that tells its bound controls of every change, such as the search window's recent
    /// addresses.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }
}
