/*
 * Builds and runs an editor for table column styles in a WPF grid, where grid column c stands for
 * vm.Columns[c - 1] and grid column 0 is never a data column. For each column model it adds a
 * header, width, value and invalid cell in rows 1 to 4 of DataGridLayout, each shown by a bound
 * TextBlock. A double-click swaps in a hidden TextBox for editing, or opens a label text dialog
 * for other cells, and losing focus or pressing Return swaps back. Mouse-down selects and
 * highlights a row and column and can start a drag from a header; mouse-move places a drop
 * indicator, and mouse-up reorders vm.Columns and rebuilds every generated column. The fields
 * WasDoubleClicking, IsDragging, ColumnBeingDragged and CurrentlyEditingTextBox carry this state
 * between the mouse, focus and key handlers.
 */
namespace PipeNetworkTools.UI.Views {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using PipeNetworkTools.UI.ViewModels;
    using MELMEVEX_AppCoreResources.Core;
    using MELMEVEX_AppCoreResources.UI;

    /// <summary>
    /// Interaction logic for UcTableStyleEditor.xaml
    /// </summary>
    public partial class UcTableStyleEditor : UserControl {
        /// <summary>
        /// Creates its own view model and builds one set of grid cells for each column it already
        /// holds.
        /// </summary>
        public UcTableStyleEditor() {
            this.InitializeComponent();

            var vm = new VmTableStyleEditor();
            this.DataContext = vm;

            foreach (var col in vm.Columns) {
                this.AddColumn(col);
            }
        }



        /// <summary>
        /// Same as the parameterless constructor but with a caller-supplied view model, which the
        /// handlers later read back from DataContext.
        /// </summary>
        public UcTableStyleEditor(VmTableStyleEditor vm) {
            this.InitializeComponent();

            this.DataContext = vm;

            foreach (var col in vm.Columns) {
                this.AddColumn(col);
            }
        }

        #region methods 


        #region Drop Column Drop Target


        /// <summary>
        /// Set by OnDoubleClick and cleared only in LeftMouseButtonDown when a press lands on a
        /// cell other than the selected one; while set, presses neither start a drag nor change the
        /// selection.
        /// </summary>
        private bool WasDoubleClicking = false;
        private bool IsDragging = false;
        /// <summary>
        /// Index into vm.Columns (grid column minus one) taken on every mouse-down; reset to -1
        /// after mouse-up.
        /// </summary>
        private int ColumnBeingDragged = -1;

        /// <summary>
        /// Refers to the indicator made by the latest AddColumn call; each call adds a new one to
        /// the grid.
        /// </summary>
        private Line DraggingIndicatorLine = null;

        /// <summary>
        /// Text box whose edit is open, so a press on another cell can move focus out of it and so
        /// end the edit.
        /// </summary>
        private TextBox CurrentlyEditingTextBox = null;



        /// <summary>
        /// Appends one grid column at the index equal to the current column count, e.g. 3 when
        /// three definitions exist, and fills rows 1 to 4 with controls bound to columnData. Each
        /// Border is added before the controls of its cell, so those later children draw above its
        /// background when HighlightCells colours it.
        /// </summary>
        public void AddColumn(VmTableStyleColumn columnData) {
            var col = DataGridLayout.ColumnDefinitions.Count;

            DataGridLayout.ColumnDefinitions.Add(new ColumnDefinition());

            // Borders start with zero thickness; only their background changes when a cell is
            // highlighted.
            var defaultThickness = new Thickness(0d);
            var borderBrush = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#FF373737"));
            var backgroundBrush = Brushes.Transparent;


            var headerTextBlock = new TextBlock();
            var headerTextBox = new TextBox();

            // These Tag strings are what OnDoubleClick and LeftMouseButtonDown test to decide how
            // a cell reacts.
            headerTextBox.Tag = "Header";
            headerTextBlock.Tag = "Header";
            // The TextBox stays collapsed until a double-click on the header TextBlock shows it in
            // the same row and column.
            headerTextBox.Visibility = Visibility.Collapsed;
            headerTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            headerTextBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            headerTextBox.VerticalAlignment = VerticalAlignment.Center;
            headerTextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
            headerTextBlock.VerticalAlignment = VerticalAlignment.Stretch;
            headerTextBox.Background = backgroundBrush;

            // An empty header would leave the TextBlock with no text width, so it gets a fixed
            // width of 75 instead.
            if (string.IsNullOrWhiteSpace(columnData.HeaderText)) {
                headerTextBlock.Width = 75;
            }

            headerTextBox.KeyUp += this.TextBoxKeyUp;
            headerTextBox.LostFocus += TextBoxLostFocus;
            // TextBox.Text binds two-way by default and updates on lost focus, so an edited header
            // reaches HeaderText when the box loses focus; the TextBlock binding is one-way.
            headerTextBox.SetBinding(
                TextBox.TextProperty,
                new Binding("HeaderText") { Source = columnData });
            headerTextBlock.SetBinding(
                TextBlock.TextProperty,
                new Binding("HeaderText") { Source = columnData });
            headerTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            headerTextBlock.VerticalAlignment = VerticalAlignment.Center;

            Grid.SetRow(headerTextBlock, 1);
            Grid.SetColumn(headerTextBlock, col);
            Grid.SetRow(headerTextBox, 1);
            Grid.SetColumn(headerTextBox, col);

            var headerBorder = new Border();
            headerBorder.BorderThickness = defaultThickness;
            headerBorder.BorderBrush = borderBrush;
            Grid.SetRow(headerBorder, 1);
            Grid.SetColumn(headerBorder, col);

            DataGridLayout.Children.Add(headerBorder);
            DataGridLayout.Children.Add(headerTextBlock);
            DataGridLayout.Children.Add(headerTextBox);

            // The width cell is a nested grid: button in its auto-sized column 0, TextBlock and
            // TextBox stacked in column 1. Handlers find these parts through Children.Contains on
            // this grid rather than by row and column.
            var widthGrid = new Grid();
            widthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            widthGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var widthButton = new Button { Width = 20 };
            widthButton.Click += SetAutomaticButtonClick;
            widthButton.HorizontalAlignment = HorizontalAlignment.Center;
            widthButton.VerticalAlignment = VerticalAlignment.Center;

            var widthTextBlock = new TextBlock();
            widthTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            widthTextBlock.VerticalAlignment = VerticalAlignment.Center;

            var widthTextBox = new TextBox();
            widthTextBox.HorizontalAlignment = HorizontalAlignment.Center;
            widthTextBox.VerticalAlignment = VerticalAlignment.Center;
            widthTextBox.Tag = "Width";
            widthTextBox.Visibility = Visibility.Collapsed;
            widthTextBox.Background = backgroundBrush;
            widthTextBox.KeyUp += this.TextBoxKeyUp;
            widthTextBox.LostFocus += TextBoxLostFocus;
            // GotFocus records the box as the open edit; the header box does not subscribe and is
            // recorded only in OnDoubleClick.
            widthTextBox.GotFocus += TextBoxGainedFocus;
            widthTextBox.SetBinding(
                TextBox.TextProperty, 
                new Binding("ColumnWidth")  { Source = columnData });
            widthTextBlock.Tag = "Width";
            // This binding is TwoWay with a PropertyChanged trigger, so when
            // ResetTextBoxAndBlockVisibility assigns Text to this block the value is also written
            // to ColumnWidth.
            widthTextBlock.SetBinding(
                TextBlock.TextProperty,
                new Binding("ColumnWidth") { Source = columnData, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true });

            widthGrid.Children.Add(widthButton);
            widthGrid.Children.Add(widthTextBlock);
            widthGrid.Children.Add(widthTextBox);

            Grid.SetColumn(widthButton, 0);
            Grid.SetColumn(widthTextBlock, 1);
            Grid.SetColumn(widthTextBox, 1);
            Grid.SetRow(widthGrid, 2);
            Grid.SetColumn(widthGrid, col);

            var widthBorder = new Border();
            widthBorder.BorderThickness = defaultThickness;
            widthBorder.BorderBrush = borderBrush;
            Grid.SetRow(widthBorder, 2);
            Grid.SetColumn(widthBorder, col);

            DataGridLayout.Children.Add(widthBorder);
            DataGridLayout.Children.Add(widthGrid);

            // The value row has no TextBox; double-clicking it opens the label text dialog in
            // OnDoubleClick instead.
            var valueTextBlock = new TextBlock();
            valueTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            valueTextBlock.VerticalAlignment = VerticalAlignment.Center;
            valueTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            valueTextBlock.Tag = "Value";
            valueTextBlock.Margin = new Thickness(5);
            // An empty value text gets a fixed 75 by 150 block.
            if (string.IsNullOrWhiteSpace(columnData.ColumnText)) {
                valueTextBlock.Width = 75;
                valueTextBlock.Height = 150;
            }

            valueTextBlock.SetBinding(
                TextBlock.TextProperty,
                new Binding("ColumnText") { Source = columnData });

            Grid.SetRow(valueTextBlock, 3);
            Grid.SetColumn(valueTextBlock, col);


            var valueBorder = new Border();
            valueBorder.BorderThickness = defaultThickness;
            valueBorder.BorderBrush = borderBrush;
            Grid.SetRow(valueBorder, 3);
            Grid.SetColumn(valueBorder, col);

            DataGridLayout.Children.Add(valueBorder);
            DataGridLayout.Children.Add(valueTextBlock);




            // The invalid row mirrors the header row: a bound TextBlock, a hidden TextBox in the
            // same cell and a border.
            var invalidTextBlock = new TextBlock();
            invalidTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            invalidTextBlock.VerticalAlignment = VerticalAlignment.Center;

            if (string.IsNullOrWhiteSpace(columnData.InvalidText)) {
                invalidTextBlock.Width = 75;
            }

            var invalidTextBox = new TextBox();
            invalidTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            invalidTextBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            invalidTextBox.VerticalAlignment = VerticalAlignment.Center;
            invalidTextBox.Background = backgroundBrush;

            invalidTextBlock.Tag = "Invalid";
            invalidTextBox.Tag = "Invalid";
            invalidTextBox.Visibility = Visibility.Collapsed;

            invalidTextBox.KeyUp += this.TextBoxKeyUp;
            invalidTextBox.LostFocus += TextBoxLostFocus;
            invalidTextBox.GotFocus += TextBoxGainedFocus;
            invalidTextBlock.SetBinding(TextBlock.TextProperty,
                new Binding("InvalidText") { Source = columnData });
            invalidTextBox.SetBinding(TextBox.TextProperty,
                new Binding("InvalidText") { Source = columnData });

            Grid.SetRow(invalidTextBox, 4);
            Grid.SetColumn(invalidTextBox, col);

            Grid.SetRow(invalidTextBlock, 4);
            Grid.SetColumn(invalidTextBlock, col);

            var invalidBorder = new Border();
            invalidBorder.BorderThickness = defaultThickness;
            invalidBorder.BorderBrush = borderBrush;
            Grid.SetRow(invalidBorder, 4);
            Grid.SetColumn(invalidBorder, col);

            DataGridLayout.Children.Add(invalidBorder);
            DataGridLayout.Children.Add(invalidTextBlock);
            DataGridLayout.Children.Add(invalidTextBox);


            // Drag indicator
            this.DraggingIndicatorLine = new Line();
            // Starts in grid column 1 spanning five rows from row 1; MouseMove moves it to the
            // hovered column and flips its alignment to mark the left or right edge.
            Grid.SetColumn(this.DraggingIndicatorLine, 1);
            Grid.SetRow(this.DraggingIndicatorLine, 1);
            Grid.SetRowSpan(this.DraggingIndicatorLine,5);
            this.DraggingIndicatorLine.HorizontalAlignment = HorizontalAlignment.Right;
            this.DraggingIndicatorLine.VerticalAlignment = VerticalAlignment.Stretch;
            this.DraggingIndicatorLine.Stroke = Brushes.DarkBlue;
            this.DraggingIndicatorLine.StrokeThickness = 3;
            this.DraggingIndicatorLine.StrokeStartLineCap = PenLineCap.Triangle;
            // X1 and X2 stay 0, so the line is a vertical stroke 200 units long.
            this.DraggingIndicatorLine.Y2 = 200;
            this.DraggingIndicatorLine.Visibility = Visibility.Hidden;
            DataGridLayout.Children.Add(this.DraggingIndicatorLine);
        }

        /// <summary>
        /// Removes every child in grid column index and shifts children of higher columns one to
        /// the left. Walking backwards keeps the indexes of unvisited children valid while
        /// removing; the loop stops above child 0, so the first child is never checked. Example:
        /// removing column 2 of columns 0 to 4 deletes column 2's children and moves those of 3 and
        /// 4 to 2 and 3.
        /// </summary>
        public void RemoveColumn(int index) {
            for (var i = DataGridLayout.Children.Count - 1; i > 0; i--) {
                var child = DataGridLayout.Children[i];

                if (Grid.GetColumn(child) == index) {
                    DataGridLayout.Children.Remove(child);
                }
                else if (Grid.GetColumn(child) > index) {
                    Grid.SetColumn(child, Grid.GetColumn(child) - 1);
                }
            }

            // The column definition is removed after its children. Children in higher columns are
            // moved one column to the left.
            DataGridLayout.ColumnDefinitions.RemoveAt(index);
            // Forces a layout pass now so positions reflect the removal at once.
            DataGridLayout.UpdateLayout();
        }

        /// <summary>
        /// Clears all generated columns: removes children that are outside grid column 0 and below
        /// row 0, then every column definition except the first, so the next AddColumn starts again
        /// at grid column 1. As in RemoveColumn, child 0 is not visited.
        /// </summary>
        public void RemoveColumns() {
            for (var i = DataGridLayout.Children.Count - 1; i > 0; i--) {
                var child = DataGridLayout.Children[i];

                if (Grid.GetColumn(child) != 0 && Grid.GetRow(child) > 0) { 
                    DataGridLayout.Children.Remove(child);
                }
            }

            for (var i = DataGridLayout.ColumnDefinitions.Count - 1; i > 0; i--) {
                DataGridLayout.ColumnDefinitions.RemoveAt(i);
            }

            DataGridLayout.UpdateLayout();
        }


        /// <summary>
        /// Handles a left press: starts a drag from a header TextBlock, then maps the pressed
        /// element to a grid cell, stores that cell as the view model's selection and highlights
        /// its row and column.
        /// </summary>
        private void LeftMouseButtonDown(object sender, MouseButtonEventArgs e) {
            if (!this.WasDoubleClicking && e.Source is TextBlock tb && ((string) tb.Tag == "Header")) {
                this.IsDragging = true;
            }

            VmTableStyleEditor vm = this.DataContext as VmTableStyleEditor;

            // A press inside the width cell's nested grid is redirected to that grid, since only
            // it carries the Grid.Row and Grid.Column of the cell.
            UIElement source = e.Source as UIElement;
            if (source != null) {
                Grid grid = sender as Grid;
                foreach (UIElement element in DataGridLayout.Children) {
                    if (element is Grid) {
                        var cellGrid = (Grid)element;
                        if (cellGrid.Children.Contains(source)) {
                            source = cellGrid;
                            break;
                        }
                    }
                }

                var targetCol = Grid.GetColumn(source);
                // Grid column minus one gives the vm.Columns index; it is set on every press, even
                // when no drag starts.
                this.ColumnBeingDragged = targetCol - 1;
                var targetRow = Grid.GetRow(source);

                if (!this.WasDoubleClicking) {
                    // A press in grid column 0 clears the selection to -1, -1 and removes all
                    // highlighting.
                    if (targetCol == 0) {
                        targetCol = -1;
                        targetRow = -1;

                        this.UnhighlightCells();
                    }
                    else {
                        // Moving focus away from an open edit box fires its LostFocus, which ends
                        // the edit and swaps the TextBlock back in.
                        if (this.CurrentlyEditingTextBox != null) {
                            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                            this.CurrentlyEditingTextBox.MoveFocus(request);
                        }

                        this.UnhighlightCells();
                        this.HighlightCells(targetCol, targetRow);
                    }

                    vm.SelectedColumn = targetCol;
                    vm.SelectedRow = targetRow;

                    return;
                }


                // Ugly workaround to prevent InvalidOperationException that thearises whenever
                // a MouseDoubleClick occurs in a new cell. LeftMouseButtonDown will be invoked
                // before OnDoubleClick (which properly invokes WasDoubleClicking);
                if (targetCol != vm.SelectedColumn || targetRow != vm.SelectedRow) {
                    // Example: after a double-click on the header of grid column 2 (selection 2,
                    // 1), a press on the width cell of column 3 gives 3, 2, so the flag is cleared
                    // and the handler runs again as a normal press that selects 3, 2.
                    this.WasDoubleClicking = false;
                    this.LeftMouseButtonDown(sender, e);
                }
            }
        }

        /// <summary>
        /// Gives every Border in grid column col and every Border in grid row row a style with a
        /// solid background, so the selected cell lies where a highlighted row and column cross;
        /// Borders inside nested grids of those cells are styled too. A new Style is built on each
        /// call.
        /// </summary>
        private void HighlightCells(int col, int row) {
            var style = new Style(typeof(Border));
            var setter = new Setter();
            setter.Property = Border.BackgroundProperty;
            setter.Value = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b36e6d"));
            style.Setters.Add(setter);

            foreach (UIElement child in DataGridLayout.Children) {
                if (Grid.GetColumn(child) == col) {
                    if (child is Border border) {
                        border.Style = style;
                    }
                    if (child is Grid grid) {
                        foreach (UIElement element in grid.Children) {
                            if (element is Border cellBorder) {
                                cellBorder.Style = style;
                            }
                        }
                    }
                }
                if (Grid.GetRow(child) == row) {
                    if (child is Border border) {
                        border.Style = style;
                    }

                    if (child is Grid grid) {
                        foreach (UIElement element in grid.Children) {
                            if (element is Border cellBorder) {
                                cellBorder.Style = style;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Clears the Style of every Border at the top level and inside nested grids, which removes
        /// the highlight. When a nested Border is found and keyboard focus is on a Border, focus
        /// moves to the previous element.
        /// </summary>
        private void UnhighlightCells() {
            foreach (UIElement child in DataGridLayout.Children) {
                if (child is Border border) {
                    border.Style = null;
                }

                if (child is Grid grid) {
                    foreach (UIElement element in grid.Children) {
                        if (element is Border cellBorder) {
                            cellBorder.Style = null;

                            var keyboardElement = Keyboard.FocusedElement;
                            if (keyboardElement is Border) {
                                Border bord = keyboardElement as Border;
                                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
                                bord.MoveFocus(request);
                            }

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Opens an edit for the double-clicked cell according to the Tag of the TextBlock under
        /// the mouse: width, header and invalid cells swap their TextBlock for the matching
        /// TextBox, and any other TextBlock opens the label text editor for the selected column.
        /// WasDoubleClicking is set first, which LeftMouseButtonDown reads on later presses.
        /// </summary>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e) {
            this.WasDoubleClicking = true;

            if (e.OriginalSource is TextBlock) {
                var block = e.OriginalSource as TextBlock;

                if ((string)block.Tag == "Width") {
                    // A width TextBlock sits in a nested grid, so its TextBox is found as the
                    // TextBox sibling in that grid.
                    foreach (UIElement element in DataGridLayout.Children) {
                        if (element is Grid) {
                            Grid grid = element as Grid;
                            if (grid.Children.Contains(block)) {
                                foreach (UIElement subelement in grid.Children) {
                                    if (subelement is TextBox) {
                                        TextBox box = (TextBox) subelement;
                                        box.Visibility = Visibility.Visible;
                                        box.Focus();
                                        box.SelectAll();
                                        this.CurrentlyEditingTextBox = box;

                                    }
                                }
                            }
                        }
                    }
                    block.Visibility = Visibility.Collapsed;
                }
                else if ((string)block.Tag == "Header" || (string)block.Tag == "Invalid") {
                    // Header and invalid controls are direct children, so the TextBox is matched
                    // by equal row and column; the return stops at the first match.
                    foreach (UIElement element in DataGridLayout.Children) {
                        if (element is TextBox) {
                            if (Grid.GetRow(element) == Grid.GetRow(block) && Grid.GetColumn(element) == Grid.GetColumn(block)) {
                                TextBox box = (TextBox) element;
                                box.Visibility = Visibility.Visible;
                                block.Visibility = Visibility.Collapsed;
                                box.Focus();
                                box.SelectAll();
                                this.CurrentlyEditingTextBox = box;
                                return;
                            }
                        }
                    }
                }
                else {
                    // Any other TextBlock, such as a value cell, edits the column chosen by the
                    // preceding press; SelectedColumn 0 or -1 names no data column, so nothing
                    // opens.
                    VmTableStyleEditor vm = this.DataContext as VmTableStyleEditor;

                    if (vm.SelectedColumn > 0) {
                        VmLabelTextEditor labelsVm = new VmLabelTextEditor(
                            vm.Properties, 
                            vm.Expressions);

                        // Example: SelectedColumn 2 edits vm.Columns[1].
                        labelsVm.LabelText = vm.Columns[vm.SelectedColumn - 1].ColumnText;

                        Dlg_Container dialog = new Dlg_Container(
                            new UcLabelTextEditor {
                                DataContext = labelsVm
                            },
                            labelsVm);

                        // ShowDialog returns a nullable bool; only true writes the edited text
                        // back, while cancel or close leaves ColumnText unchanged.
                        if (dialog.ShowDialog().GetValueOrDefault()) {
                            vm.Columns[vm.SelectedColumn - 1].ColumnText = labelsVm.LabelText;
                            block.UpdateLayout();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the visibility of a text box and corresponding text block
        /// </summary>
        /// <param name="tb">The text box to affect</param>
        private void ResetTextBoxAndBlockVisibility(TextBox tb) {
            // Width boxes live in a nested grid, and the first TextBlock in it gets the box text
            // copied in; header and invalid boxes are direct children, matched to the TextBlock in
            // the same row and column. Either way the edit state is cleared and the loop ends at
            // the first match.
            foreach (UIElement element in DataGridLayout.Children) {
                if (element is Grid) {
                    Grid grid = element as Grid;
                    if (grid.Children.Contains(tb)) {
                        foreach (UIElement subElement in grid.Children) {
                            if (subElement is TextBlock) {
                                TextBlock textBlock = (TextBlock)subElement;
                                textBlock.Text = tb.Text;
                                textBlock.Visibility = Visibility.Visible;
                                break;
                            }
                        }

                        tb.Visibility = Visibility.Collapsed;
                        this.CurrentlyEditingTextBox = null;

                        return;
                    }
                }
                else if (element is TextBlock) {
                    if (Grid.GetRow(element) == Grid.GetRow(tb) && Grid.GetColumn(element) == Grid.GetColumn(tb)) {
                        TextBlock textBlock = (TextBlock)element;
                        textBlock.Visibility = Visibility.Visible;
                        tb.Visibility = Visibility.Collapsed;
                        this.CurrentlyEditingTextBox = null;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Losing focus, by a press elsewhere, Tab or the Return handler, ends the edit and shows
        /// the TextBlock again.
        /// </summary>
        private void TextBoxLostFocus(object sender, RoutedEventArgs e) {
            if (sender is TextBox) {
                TextBox tb = sender as TextBox;
                this.ResetTextBoxAndBlockVisibility(tb);
            }
        }

        /// <summary>
        /// Records the box so a later press on another cell can move focus out of it.
        /// </summary>
        private void TextBoxGainedFocus(object sender, RoutedEventArgs e) {
            if (sender is TextBox) {
                TextBox tb = sender as TextBox;

                if (tb != null) {
                    this.CurrentlyEditingTextBox = tb;
                }
            }
        }

        /// <summary>
        /// Return ends the edit: moving focus out first lets the TextBox binding, which updates on
        /// lost focus, write the value before the swap back.
        /// </summary>
        private void TextBoxKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                if (sender is TextBox) {
                    TextBox tb = sender as TextBox;

                    tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    this.ResetTextBoxAndBlockVisibility(tb);
                }
            }
        }

        /// <summary>
        /// Sets the width of the button's column to 0 in the view model: finds the nested width
        /// grid holding the button, closes an open width edit, maps the grid's column to vm.Columns
        /// by subtracting one and calls TriggerChanged with the new width as text. Example: a
        /// button in grid column 2 sets vm.Columns[1].ColumnWidth to 0 and passes "0". The view
        /// model comes from the TextBox's inherited DataContext.
        /// </summary>
        private void SetAutomaticButtonClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;

            foreach (UIElement element in DataGridLayout.Children) {
                if (element is Grid) {
                    Grid grid = element as Grid;
                    if (grid.Children.Contains(button)) {
                        foreach (UIElement subElement in grid.Children) {
                            if (subElement is TextBox) {
                                TextBox tb = subElement as TextBox;

                                // Moving focus first ends the edit and writes its text, so the 0
                                // set below is the value that remains.
                                if (tb.IsFocused) {
                                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                                    tb.MoveFocus(request);
                                }

                                var vm = tb.DataContext as VmTableStyleEditor;
                                Grid parent = button.Parent as Grid;

                                var col = vm.Columns[Grid.GetColumn(parent) - 1];

                                if (col != null) {
                                    col.ColumnWidth = 0;
                                    vm.TriggerChanged($"{col.ColumnWidth}");
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Ends a drag: when the release is over a direct child of the layout grid in a data
        /// column, the dragged column moves to that position in vm.Columns, ColumnOrder is
        /// renumbered from 0, and every generated column is rebuilt from the list. Any exception is
        /// swallowed, and the finally block always resets the drag state and hides the indicator.
        /// </summary>
        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                if (this.IsDragging) {
                    foreach (UIElement child in DataGridLayout.Children) {
                        if (child == e.Source) {
                            int targetCol = Grid.GetColumn(child) - 1;
                            // Releasing over grid column 0 makes no move.
                            if (targetCol < 0) {
                                break;
                            }

                            VmTableStyleEditor vm = this.DataContext as VmTableStyleEditor;

                            // Example: columns A, B, C, dragging A (index 0) and releasing in grid
                            // column 3 (target 2): RemoveAt leaves B, C and Insert at 2 gives B,
                            // C, A, renumbered 0, 1, 2.
                            var tempCol = vm.Columns[this.ColumnBeingDragged];
                            vm.Columns.RemoveAt(this.ColumnBeingDragged);
                            vm.Columns.Insert(targetCol, tempCol);

                            for (var i = 0; i < vm.Columns.Count; i++) {
                                vm.Columns[i].ColumnOrder = i;
                            }

                            // The grid is rebuilt rather than moved cell by cell, so bindings,
                            // tags and positions are recreated in the new order.
                            this.RemoveColumns();

                            foreach (var column in vm.Columns) {
                                this.AddColumn(column);
                            }
                            // Selects and highlights the header cell of the moved column at its
                            // new grid column.
                            this.HighlightCells(targetCol + 1, 1);

                            vm.SelectedColumn = targetCol + 1;
                            vm.SelectedRow = 1;

                            break;
                        }
                    }
                }
            }
            catch (Exception) {

            }
            finally {
                this.IsDragging = false;
                this.ColumnBeingDragged = -1;

                if (this.DraggingIndicatorLine != null) {
                    this.DraggingIndicatorLine.HorizontalAlignment = HorizontalAlignment.Right;
                    this.DraggingIndicatorLine.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// While dragging, shows the indicator in the hovered data column unless it is the dragged
        /// column itself or column 0. It sits at the left edge when the hovered column lies left of
        /// the dragged one and at the right edge otherwise, matching where MouseLeftButtonUp
        /// inserts. Example: dragging index 2 (grid column 3), hovering grid column 1 gives the
        /// left edge and grid column 4 the right edge.
        /// </summary>
        private void MouseMove(object sender, MouseEventArgs e) {
            if (this.IsDragging) {
                foreach (UIElement child in DataGridLayout.Children) {
                    if (child == e.Source) {
                        var targetCol = Grid.GetColumn(child);

                        if (!(this.ColumnBeingDragged == targetCol - 1) && targetCol > 0) {
                            Grid.SetColumn(this.DraggingIndicatorLine, targetCol);

                            if (targetCol < this.ColumnBeingDragged + 1) {
                                this.DraggingIndicatorLine.HorizontalAlignment = HorizontalAlignment.Left;
                            }
                            else {
                                this.DraggingIndicatorLine.HorizontalAlignment = HorizontalAlignment.Right;
                            }

                            this.DraggingIndicatorLine.Visibility = Visibility.Visible;
                        }
                        else {
                            this.DraggingIndicatorLine.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        #endregion


        #endregion
    }
}
