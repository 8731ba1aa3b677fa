using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

using welviRel.Models;
using welviRel.Helpers;
using welviRel.ViewModels;

namespace welviRel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class BulletList : ContentView
    {
        /// <summary>
        /// Null when the binding context is not an IFormattingSpec; LoadData reads it without a
        /// check, so every caller tests it first.
        /// </summary>
        private IFormattingSpec FormattingSpec => BindingContext as IFormattingSpec;

        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
            "TitleText",
            typeof(string),
            typeof(BulletList),
            "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TitleTextPropertyChanged);

        public string TitleText
        {
            get { return GetValue(TitleTextProperty)?.ToString(); }
            set { SetValue(TitleTextProperty, value); }
        } 

        // Listen for changes in the TitleText property and show the new text in the title label
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Get pretty with the control definition and get at this controls UI widgets
            // title.Text = "something" would require a reference to the BulletList instance
            ((BulletList)bindable).title.Text = newValue?.ToString();
        }

        public static readonly BindableProperty DataProperty = BindableProperty.Create(
            "Data", 
            typeof(BulletListData), 
            typeof(BulletList), default(BulletListData), 
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: BulletListDataPropertyChanged);

        public BulletListData Data
        {
            get { return (GetValue(DataProperty) as BulletListData); }
            set { SetValue(DataProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Data can be set before the binding context, so the list is built here once both are
            // present.
            if (FormattingSpec != null && Data != null)
            {
                LoadData(Data);
            }
        }

        // Listen for changes in the Data property, which is the bindable data we'll use in this control
        private static void BulletListDataPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Get pretty with the control definition and get at this controls UI widgets
            BulletList me = (BulletList)bindable;
            var data = (BulletListData)newValue;

            if (me.FormattingSpec != null && data != null) // in case we're created manually without a FormattingSpec into a BindingContext, but data gets set soon enough.
            {
                me.LoadData(data);
            }
        }

        private void LoadData(BulletListData data)
        {
            title.Text = data.Title;
            title.TextColor = FormattingSpec.TitleColor;
            title.FontSize = FormattingSpec.TitleFontSize;

            // Numbering restarts at "1." and "a." on each load, and the rows below the title are
            // replaced, not added to.
            level1 = 0;
            level2 = 0;
            rows = 0;
            while (grid.Children.Count > 1)
            {
                grid.Children.RemoveAt(grid.Children.Count - 1);
            }
            while (grid.RowDefinitions.Count > 1)
            {
                grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
            }

            foreach (var entry in data.Entries)
            {
                // A sub-point array wins over String, so an entry with both shows only its
                // sub-points; an entry with neither adds no row.
                if (entry.StringArray != null)
                {
                    foreach (var item in entry.StringArray)
                    {
                        AddToGrid(item, 2);
                    }
                }
                else if (!string.IsNullOrEmpty(entry.String))
                {
                    AddToGrid(entry.String, 1);

                }
            }

            if (!string.IsNullOrEmpty(data.Notes))
            {
                // Notes always go in the last row, after every entry.
                AddToGrid(data.Notes, 0);
            }
        }

        private int rows = 0;
        private int level1 = 0;
        private int level2 = 0;

        private void AddToGrid(string str, int level)
        {
            // Row 0 holds the title, and rows is raised before use, so the first item lands in row
            // 1.
            rows++;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var myFontFamily = Application.Current.Resources.Get<string>("CustomFontBold");
            myFontFamily = null;

            switch (level)
            {
                case 1: // Numbered top-level entry
                    // Raised before use so the first main point reads "1.".
                    level1++;
                    // Each main point's sub-points start again at "a.".
                    level2 = 0;
                    // The number sits in column 0 and the text spans columns 1 and 2; the right
                    // and bottom bounds are exclusive.
                    grid.Children.Add(new Label { Text = $"{level1}.", TextColor = FormattingSpec.TextColor, FontSize = FormattingSpec.TextFontSize, FontAttributes = FontAttributes.None, FontFamily = myFontFamily }, 0, 1, rows, rows + 1);
                    grid.Children.Add(new Label { Text = str, TextColor = FormattingSpec.TextColor, FontSize = FormattingSpec.TextFontSize, FontAttributes = FontAttributes.None, FontFamily = myFontFamily }, 1, 3, rows, rows + 1);
                    break;

                case 2: // Indented child
                    // The letter sits in column 1, under the main point's text, e.g. level2 0
                    // gives "a." and 1 gives "b.".
                    grid.Children.Add(new Label { Text = $"{((char)(97 + level2))}.", TextColor = FormattingSpec.TextColor, FontSize = FormattingSpec.TextFontSize, FontAttributes = FontAttributes.None, FontFamily = myFontFamily }, 1, 2, rows, rows + 1);
                    grid.Children.Add(new Label { Text = str, TextColor = FormattingSpec.TextColor, FontSize = FormattingSpec.TextFontSize, FontAttributes = FontAttributes.None, FontFamily = myFontFamily }, 2, 3, rows, rows + 1);
                    // Raised after use so the first sub-point gets "a.".
                    level2++;
                    break;

                case 0: // Simple label, used for Notes
                    // Notes span all three columns with no marker.
                    grid.Children.Add(new Label { Text = str, TextColor = FormattingSpec.TextColor, FontSize = FormattingSpec.TextFontSize, FontAttributes = FontAttributes.None, FontFamily = myFontFamily }, 0, 3, rows, rows + 1);
                    break;
            }
        }

        public BulletList()
        {
            InitializeComponent();
        }
    }
}
