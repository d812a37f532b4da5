/*
 * Base panel for the custom controls. It holds one typed Value and raises PropertyChanged named
 * "Value" each time Value is assigned, so Eto bindings and subclass handlers can follow it. It
 * also supplies the padding and size defaults shared by the controls.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.UI;

public class ApeEtoCustomBase<T> : Eto.Forms.Panel, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    private T tempValue;

    public T Value
    {
        get => tempValue;
        // Raises the event on every set, even when the new value equals the old one.
        set
        {
            tempValue = value;
            OnPropertyChanged();
        }
    }


    protected int MinPadding { get; set; } = EtoUIProperties.MinPadding;
    protected int HorizontalPadding { get; set; } = EtoUIProperties.RowCellHorizontalPadding;
    protected int TopPadding { get; set; } = EtoUIProperties.RowCellTopPadding;
    protected int ControlHeight { get; set; } = 24;
    protected int ButtonSize { get; set; } = 36;
}
