/*
 * Shows five numbered DataItem entries in a collection view; each entry is also added to a plain
 * list, so both collections hold the same objects. A button in an item's row sets that item's flag
 * and writes the item back into the observable collection. A second button builds a status
 * sentence around the current time and shows the timestamp taken back out of it.
 */
using System.Collections.ObjectModel;
using FieldSeeker.Views;

namespace FieldSeeker.Views;

public partial class TestPage : ContentPage
{
    public List<DataItem> SelectednamesListObsv
    {
        get => _SelectednamesListObsv;
        set
        {
            // The change notification is raised only for a different list reference; assigning the
            // same list again is silent.
            if (_SelectednamesListObsv != value)
            {

                _SelectednamesListObsv = value;
                OnPropertyChanged(nameof(SelectednamesListObsv));
            }
        }
    }

    public ObservableCollection<DataItem> NamesListObsv
    {
        get => _namesListObsv;
        set
        {
            if (_namesListObsv != value)
            {
                _namesListObsv = value;
                OnPropertyChanged(nameof(NamesListObsv));
            }
        }
    }
    private ObservableCollection<DataItem> _namesListObsv;
    private List<DataItem> _SelectednamesListObsv;
    public TestPage()
    {
        InitializeComponent();
        SelectednamesListObsv = new List<DataItem>();


        NamesListObsv = new ObservableCollection<DataItem>();
        for (int i = 1; i <= 5; i++)
        {
            DataItem newDataItem = new DataItem();
            newDataItem.Title = i.ToString();
            newDataItem.BottomVisible = false;
            // The same instance goes into both collections, so changing an item through one is
            // visible through the other.
            SelectednamesListObsv.Add(newDataItem);
            NamesListObsv.Add(newDataItem);
        }
        ttcollection.ItemsSource = NamesListObsv;
    }

    /// <summary>
    /// Returns the text between the first "on" and the next "by", parsed as a date and passed
    /// through ToLocalTime. For "Unassigned on T by Technician", StartIndex lands just past "on",
    /// EndIndex lands at "by", and the trimmed " T " is parsed.
    /// </summary>
    public string getBetween(string strSource)
    {
        String start = "on";
        String end = "by";
        if (strSource.Contains(start) && strSource.Contains(end))
        {
            int StartIndex = strSource.IndexOf(start, 0) + start.Length;
            int EndIndex = strSource.IndexOf(end, StartIndex);
            // IndexOf returns -1 when "by" appears only before "on".
            if (EndIndex < 0)
                return "";
            if (DateTime.TryParse(strSource.Substring(StartIndex, EndIndex - StartIndex).Trim(), out DateTime result))
            {
                return result.ToLocalTime().ToString();
            }
            else
                return "";
            
        }
        else
            return "";
    }
    private void Button_Clicked(System.Object sender, System.EventArgs e)
    {
        // applying logic according to model class
        var button = sender as Button;
        if (button != null)
        {
            DataItem item = button.BindingContext as DataItem;
            if (item != null)
            {
                item.BottomVisible = true;
                // DataItem raises no change events, so the item is written back into its own slot,
                // which makes the collection report a replace for that row.
                int index = NamesListObsv.IndexOf(item);
                if (index >= 0)
                {
                    NamesListObsv[index] = item;
                }
            }
        }
    }

    private void Button_Clicked_1(System.Object sender, System.EventArgs e)
    {
        // Builds the sentence in the form getBetween expects.
        string @string22 = "Unassigned on " + DateTime.Now.ToString() + " by Technician";

        result2.Text = getBetween(@string22);
    }
}
public class DataItem
{
    public string Title { get; set; }
    public bool BottomVisible { get; set; }
}
