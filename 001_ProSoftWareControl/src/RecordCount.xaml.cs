/*
 * Wraps five labels from the control's XAML layout as plain string properties, so callers set and
 * read the displayed counts and unit texts without touching the labels themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control
{
    public partial class RecordCount : UserControl
    {
        public RecordCount()
        {
            // Creates the named labels from the XAML, so it must run before any property below is
            // used.
            InitializeComponent();
        }

        public String SelectedCountTextStr
        {
            set { SelectedCountText.Content = value; }
            // Reading returns the label content's ToString(), so non-string content comes back as
            // its text form.
            get { return SelectedCountText.Content.ToString(); }
        }

        public String SelectedUnitLabelStr
        {
            set { SelectedUnitLabel.Content = value; }
            get { return SelectedUnitLabel.Content.ToString(); }
        }

        public String RecordLabelStr
        {
            set { RecordLabel.Content = value; }
            get { return RecordLabel.Content.ToString(); }
        }

        public String RecordCountTextStr
        {
            set { RecordCountText.Content = value; }
            get { return RecordCountText.Content.ToString(); }
        }

        public String TotalCountUnitLabelStr
        {
            // This property writes to the RecordUnitLabel element.
            set { RecordUnitLabel.Content = value; }
            get { return RecordUnitLabel.Content.ToString(); }
        }
    }
}
