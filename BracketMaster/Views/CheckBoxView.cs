using System;
using Xamarin.Forms;

namespace BracketMaster.Views
{
    /// <summary>
    /// A check box that reports each change of IsChecked with the new value. Setting the value it
    /// already has raises nothing.
    /// </summary>
    public class CheckBoxView : CheckBox
    {
        public event EventHandler<bool> CheckBoxChanged;

        public CheckBoxView()
        {
            CheckedChanged += (sender, e) => CheckBoxChanged?.Invoke(this, e.Value);
        }
    }
}
