/*
 * Builds one Person with two Infant children, binds that single collection to two XamDataGrids,
 * and keeps the two field layouts of each grid aligned by field index. When a header label changes
 * size, the field at the same index in the other layout gets the same width. When a field is
 * moved, every field's position in that layout is copied to the same-index field in the other
 * layout. Each grid has its own pair of handlers, and the two pairs mirror each other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System.Collections.ObjectModel;


namespace Grid_SyncHeaders
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public ObservableCollection<Person> People { get; private set; }

        public MainWindow()
        {
            InitializeComponent();

            // The collection is created before it is assigned as DataSource, and its setter is
            // private, so both grids keep pointing at this one instance.
            People = new ObservableCollection<Person>();

            Person person = new Person{ Age = 50, Name = "Mary"};
            // The Children collection gives the parent row nested child records for the grids to
            // show beneath it.
            person.Children.Add(new Infant { Age = 7, Name = "Terry" });
            person.Children.Add(new Infant { Age = 3, Name = "Jane" });
            

            People.Add(person);

            // Both grids share the same collection, so any change to People shows up in both.
            this.xamDataGrid1.DataSource = this.People;
            this.xamDataGrid2.DataSource = this.People;
        }

        /// <summary>
        /// Finds which of the first two layouts owns the resized label's field, then gives the
        /// same-index field in the other layout a fixed width equal to CellWidthResolved. For
        /// example, if Name at index 0 in layout 0 is resized to 120, field 0 of layout 1 also
        /// becomes 120.
        /// </summary>
        private void xamDataGrid1_LabelPresenters_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The handler expects its sender to be a LabelPresenter.
            LabelPresenter labelPresenter = sender as LabelPresenter;

            if (this.xamDataGrid1.FieldLayouts[0].Fields.Contains(labelPresenter.Field))
            {
                Field field = this.xamDataGrid1.FieldLayouts[1].Fields[labelPresenter.Field.Index];
                field.Width = new FieldLength(labelPresenter.Field.CellWidthResolved);
            }

            if (this.xamDataGrid1.FieldLayouts[1].Fields.Contains(labelPresenter.Field))
            {
                Field field = this.xamDataGrid1.FieldLayouts[0].Fields[labelPresenter.Field.Index];
                field.Width = new FieldLength(labelPresenter.Field.CellWidthResolved);
            }
        }

        /// <summary>
        /// Same width mirroring as the handler for the first grid, applied to the second grid's
        /// layouts.
        /// </summary>
        private void xamDataGrid2_LabelPresenters_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LabelPresenter labelPresenter = sender as LabelPresenter;

            if (this.xamDataGrid2.FieldLayouts[0].Fields.Contains(labelPresenter.Field))
            {
                Field field = this.xamDataGrid2.FieldLayouts[1].Fields[labelPresenter.Field.Index];
                field.Width = new FieldLength(labelPresenter.Field.CellWidthResolved);
            }

            if (this.xamDataGrid2.FieldLayouts[1].Fields.Contains(labelPresenter.Field))
            {
                Field field = this.xamDataGrid2.FieldLayouts[0].Fields[labelPresenter.Field.Index];
                field.Width = new FieldLength(labelPresenter.Field.CellWidthResolved);
            }
        }



        /// <summary>
        /// Copies every field's column, row and spans from the moved field's layout to the
        /// same-index field in the other layout, so the header order stays matched. Each copy is a
        /// new FieldPosition built from the source values.
        /// </summary>
        private void xamDataGrid1_FieldPositionChanged(object sender, Infragistics.Windows.DataPresenter.Events.FieldPositionChangedEventArgs e)
        {

            if (this.xamDataGrid1.FieldLayouts[0].Fields.Contains(e.Field))
            {
                foreach (Field field in this.xamDataGrid1.FieldLayouts[0].Fields)
                {
                    // If layout 0 has three fields and layout 1 has two, the field at index 2 has
                    // no partner and is skipped.
                    if (field.Index >= xamDataGrid1.FieldLayouts[1].Fields.Count)
                        continue;

                    Field field2 = this.xamDataGrid1.FieldLayouts[1].Fields[field.Index];
                    field2.ActualPosition = new FieldPosition(field.ActualPosition.Column, field.ActualPosition.Row, field.ActualPosition.ColumnSpan, field.ActualPosition.RowSpan);
                }

            }
             
            if (this.xamDataGrid1.FieldLayouts[1].Fields.Contains(e.Field))
            {
                foreach (Field field in this.xamDataGrid1.FieldLayouts[1].Fields)
                {
                    Field field2 = this.xamDataGrid1.FieldLayouts[0].Fields[field.Index];
                    field2.ActualPosition = new FieldPosition(field.ActualPosition.Column, field.ActualPosition.Row, field.ActualPosition.ColumnSpan, field.ActualPosition.RowSpan);
                }

            }
        }

        /// <summary>
        /// Same position mirroring as the handler for the first grid, applied to the second grid.
        /// </summary>
        private void xamDataGrid2_FieldPositionChanged(object sender, Infragistics.Windows.DataPresenter.Events.FieldPositionChangedEventArgs e)
        {
            if (this.xamDataGrid2.FieldLayouts[0].Fields.Contains(e.Field))
            {
                foreach (Field field in this.xamDataGrid2.FieldLayouts[0].Fields)
                {
                    if (field.Index >= xamDataGrid2.FieldLayouts[1].Fields.Count)
                        continue;

                    Field field2 = this.xamDataGrid2.FieldLayouts[1].Fields[field.Index];
                    field2.ActualPosition = new FieldPosition(field.ActualPosition.Column, field.ActualPosition.Row, field.ActualPosition.ColumnSpan, field.ActualPosition.RowSpan);
                }

            }

            if (this.xamDataGrid2.FieldLayouts[1].Fields.Contains(e.Field))
            {
                foreach (Field field in this.xamDataGrid2.FieldLayouts[1].Fields)
                {
                    Field field2 = this.xamDataGrid2.FieldLayouts[0].Fields[field.Index];
                    field2.ActualPosition = new FieldPosition(field.ActualPosition.Column, field.ActualPosition.Row, field.ActualPosition.ColumnSpan, field.ActualPosition.RowSpan);
                }

            }
        }

    }
}
