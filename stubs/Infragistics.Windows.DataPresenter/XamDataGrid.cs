// Stand-in for Infragistics' commercial XamDataGrid (Infragistics.Windows.DataPresenter), which no
// registry serves. It holds only what Grid_SyncHeaders uses: field layouts built from the data
// source's item types, a header row of LabelPresenters per layout and the records under it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Infragistics.Windows.DataPresenter.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataGrid : ContentControl
    {
        private IEnumerable dataSource;

        public event EventHandler<FieldPositionChangedEventArgs> FieldPositionChanged;

        public ReadOnlyCollection<FieldLayout> FieldLayouts { get; private set; }

        public IEnumerable DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
                List<FieldLayout> layouts = new List<FieldLayout>();
                if (value != null)
                {
                    this.LayoutFor(layouts, ItemType(value.GetType()));
                }
                this.FieldLayouts = layouts.AsReadOnly();
                this.Render();
            }
        }

        private static Type ItemType(Type type)
        {
            Type enumerable = new[] { type }.Concat(type.GetInterfaces())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        private FieldLayout LayoutFor(List<FieldLayout> layouts, Type type)
        {
            FieldLayout layout = layouts.FirstOrDefault(l => l.Type == type);
            if (layout == null)
            {
                layout = new FieldLayout(type);
                layouts.Add(layout);
                foreach (Field field in layout.Fields)
                {
                    if (field.IsExpandable)
                    {
                        field.ChildLayout = this.LayoutFor(layouts, ItemType(field.Property.PropertyType));
                    }
                }
            }
            return layout;
        }

        private void Render()
        {
            StackPanel panel = new StackPanel();
            if (this.FieldLayouts.Count > 0)
            {
                this.AddRecords(panel, this.dataSource, this.FieldLayouts[0]);
            }
            this.Content = new ScrollViewer { Content = panel, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private void AddRecords(Panel panel, IEnumerable records, FieldLayout layout)
        {
            List<Field> columns = layout.Fields.Where(f => !f.IsExpandable).OrderBy(f => f.ActualPosition.Column).ToList();
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (Field field in columns)
            {
                header.Children.Add(new LabelPresenter(field));
            }
            panel.Children.Add(header);

            foreach (object record in records)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (Field field in columns)
                {
                    row.Children.Add(new TextBlock { Text = Convert.ToString(field.Property.GetValue(record)), Width = field.CellWidthResolved });
                }
                panel.Children.Add(row);

                foreach (Field field in layout.Fields.Where(f => f.IsExpandable))
                {
                    IEnumerable children = field.Property.GetValue(record) as IEnumerable;
                    if (children != null && children.Cast<object>().Any())
                    {
                        StackPanel childPanel = new StackPanel { Margin = new Thickness(20, 0, 0, 0) };
                        this.AddRecords(childPanel, children, field.ChildLayout);
                        panel.Children.Add(childPanel);
                    }
                }
            }
        }
    }

    public class FieldLayout
    {
        internal FieldLayout(Type type)
        {
            this.Type = type;
            this.Fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(p => p.MetadataToken)
                .Select((p, i) => new Field(p, i))
                .ToList()
                .AsReadOnly();
        }

        public ReadOnlyCollection<Field> Fields { get; private set; }

        internal Type Type { get; private set; }
    }

    public class Field
    {
        private const double DefaultWidth = 100;

        internal Field(PropertyInfo property, int index)
        {
            this.Property = property;
            this.Index = index;
            this.ActualPosition = new FieldPosition(index, 0, 1, 1);
        }

        public int Index { get; private set; }

        public FieldLength? Width { get; set; }

        public double CellWidthResolved
        {
            get
            {
                return this.Width.HasValue ? this.Width.Value.Value : DefaultWidth;
            }
        }

        public FieldPosition ActualPosition { get; set; }

        internal PropertyInfo Property { get; private set; }

        internal FieldLayout ChildLayout { get; set; }

        internal bool IsExpandable
        {
            get
            {
                return this.Property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(this.Property.PropertyType);
            }
        }
    }

    public struct FieldLength
    {
        public FieldLength(double value)
            : this()
        {
            this.Value = value;
        }

        internal double Value { get; private set; }
    }

    public struct FieldPosition
    {
        public FieldPosition(int column, int row, int columnSpan, int rowSpan)
            : this()
        {
            this.Column = column;
            this.Row = row;
            this.ColumnSpan = columnSpan;
            this.RowSpan = rowSpan;
        }

        public int Column { get; private set; }

        public int Row { get; private set; }

        public int ColumnSpan { get; private set; }

        public int RowSpan { get; private set; }
    }

    public class LabelPresenter : ContentControl
    {
        internal LabelPresenter(Field field)
        {
            this.Field = field;
            this.Content = new TextBlock { Text = field.Property.Name, Background = SystemColors.ControlBrush };
            this.Width = field.CellWidthResolved;
        }

        public Field Field { get; private set; }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class FieldPositionChangedEventArgs : EventArgs
    {
        public Field Field { get; private set; }
    }
}
