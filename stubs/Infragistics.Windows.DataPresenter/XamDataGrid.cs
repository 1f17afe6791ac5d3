// Stand-in for Infragistics' commercial XamDataGrid (Infragistics.Windows.DataPresenter), which no
// registry serves. It holds only what Grid_SyncHeaders uses: field layouts built from the data
// source's item types, a header row of LabelPresenters per layout with a resize grip, header
// drag-and-drop that swaps two fields' positions, and the FieldPositionChanged event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.DataPresenter.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataGrid : ContentControl
    {
        private IEnumerable dataSource;

        public event EventHandler<FieldPositionChangedEventArgs> FieldPositionChanged;

        /// <summary>
        /// In this stub the layouts are a read-only list that is rebuilt on each DataSource
        /// assignment, whereas Infragistics exposes a FieldLayoutCollection.
        /// </summary>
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

        internal static void BindWidth(FrameworkElement element, Field field)
        {
            element.SetBinding(FrameworkElement.WidthProperty, new Binding("CellWidthResolved") { Source = field });
        }

        internal void MoveField(Field field, Field target)
        {
            FieldPosition position = field.ActualPosition;
            field.ActualPosition = target.ActualPosition;
            target.ActualPosition = position;

            EventHandler<FieldPositionChangedEventArgs> handler = this.FieldPositionChanged;
            if (handler != null)
            {
                handler(this, new FieldPositionChangedEventArgs(field));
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
                    field.PropertyChanged += this.Field_PropertyChanged;
                    if (field.IsExpandable)
                    {
                        field.ChildLayout = this.LayoutFor(layouts, ItemType(field.Property.PropertyType));
                    }
                }
            }
            return layout;
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActualPosition")
            {
                this.Render();
            }
        }

        /// <summary>
        /// In this stub every header and record is rebuilt as plain StackPanels and TextBlocks on
        /// each call, that is after each DataSource assignment and each field's ActualPosition
        /// change. The Infragistics grid uses record and cell presenters with virtualization
        /// instead.
        /// </summary>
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
                header.Children.Add(new LabelPresenter(this, layout, field));
            }
            panel.Children.Add(header);

            foreach (object record in records)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (Field field in columns)
                {
                    TextBlock cell = new TextBlock { Text = Convert.ToString(field.Property.GetValue(record)) };
                    BindWidth(cell, field);
                    row.Children.Add(cell);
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

    public class Field : INotifyPropertyChanged
    {
        private const double DefaultWidth = 100;

        private FieldLength? width;
        private FieldPosition actualPosition;

        internal Field(PropertyInfo property, int index)
        {
            this.Property = property;
            this.Index = index;
            this.ActualPosition = new FieldPosition(index, 0, 1, 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; private set; }

        public FieldLength? Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (!Nullable.Equals(this.width, value))
                {
                    this.width = value;
                    this.OnPropertyChanged("CellWidthResolved");
                }
            }
        }

        public double CellWidthResolved
        {
            get
            {
                return this.Width.HasValue ? this.Width.Value.Value : DefaultWidth;
            }
        }

        public FieldPosition ActualPosition
        {
            get
            {
                return this.actualPosition;
            }
            set
            {
                if (!this.actualPosition.Equals(value))
                {
                    this.actualPosition = value;
                    this.OnPropertyChanged("ActualPosition");
                }
            }
        }

        internal PropertyInfo Property { get; private set; }

        internal FieldLayout ChildLayout { get; set; }

        internal bool IsExpandable
        {
            get
            {
                return this.Property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(this.Property.PropertyType);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// In this stub FieldLength holds only a pixel value, unlike the Infragistics FieldLength,
    /// which also offers auto-sizing modes such as Auto and InitialAuto.
    /// </summary>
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
        private readonly XamDataGrid grid;
        private readonly FieldLayout layout;
        private readonly Thumb grip = new Thumb { Width = 4, Cursor = Cursors.SizeWE };

        internal LabelPresenter(XamDataGrid grid, FieldLayout layout, Field field)
        {
            this.grid = grid;
            this.layout = layout;
            this.Field = field;
            this.AllowDrop = true;
            this.grip.DragDelta += this.Grip_DragDelta;
            DockPanel.SetDock(this.grip, Dock.Right);
            this.Content = new DockPanel
            {
                Background = SystemColors.ControlBrush,
                Children = { this.grip, new TextBlock { Text = field.Property.Name } }
            };
            XamDataGrid.BindWidth(this, field);
        }

        public Field Field { get; private set; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton == MouseButtonState.Pressed && !this.grip.IsDragging)
            {
                DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            LabelPresenter source = e.Data.GetData(typeof(LabelPresenter)) as LabelPresenter;
            if (source != null && source.layout == this.layout && source.Field != this.Field)
            {
                this.grid.MoveField(source.Field, this.Field);
            }
        }

        private void Grip_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Field.Width = new FieldLength(Math.Max(this.grip.Width, this.Field.CellWidthResolved + e.HorizontalChange));
        }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class FieldPositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// In this stub the event arguments carry only the moved field, while the Infragistics
        /// arguments also report a change reason.
        /// </summary>
        internal FieldPositionChangedEventArgs(Field field)
        {
            this.Field = field;
        }

        public Field Field { get; private set; }
    }
}
