/*
 * Plain settable container pairing an operator string with two dates, a date key and a date
 * operator.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace FieldSeeker.ViewModels;

public class CQOfflineHelper
{
    public string Operator { get; set; }
    public DateTime DateValue { get; set; }

    public DateTime DateValueSecondary { get; set; }

    public string DateKey { get; set; }

    public string DateOperator { get; set; }

}
