/*
 * Holds one selectable color setting for the canvas display settings, with a palette of brushes
 * that grows as new colors arrive. The constructor seeds a fixed gray-scale palette and adds the
 * default brush. It then adds a brush parsed from an optional stored string, and whichever of
 * these applied last becomes the selection. Colors set through the Color property or the picker
 * dialog are reported to the parent. Colors adjusted for the canvas background are written
 * straight to the field, so the parent is not consulted again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MELMEVEX_AppCoreResources.Core;

namespace ZalteVia.ViewModels.Settings.Templates
{
    public class VmColor : BaseViewModel
    {
        public VmCanvasDisplaySettings Parent { get; set; }

        public ObservableCollection<SolidColorBrush> Colors { get; set; }
        
        #region Fields
        
        private SolidColorBrush _color;
        
        #endregion
        
        #region Commands

        public ICommand _pickColor;
        #endregion
        
        #region Properties
        
        public SolidColorBrush Color
        {
            get => _color;
            set
            {
                SetProperty(ref _color, value);
                // Runs on every assignment, whatever SetProperty decides, so Parent must be set
                // before any code assigns Color.
                Parent.AskUserIfCanvasBackground(this);
            }
        }
        #endregion
        
        public VmColor(VmCanvasDisplaySettings parent, SolidColorBrush defaultBrush, string colorString) : base(PipeNetworkTools.Graphics.Icons.Name)
        {
            Parent = parent;
            
            Colors = new ObservableCollection<SolidColorBrush>()
            {
                Brushes.Transparent,
                Brushes.White,
                Brushes.LightGray,
                Brushes.Gray,
                Brushes.DarkGray,
                Brushes.Black
            };

            if (!Colors.Contains(defaultBrush))
            {
                Colors.Add(defaultBrush);
            }

            _color = defaultBrush;

            // A null string skips parsing; a string ColorConverter cannot parse throws, the
            // exception is swallowed, and the default brush stays selected.
            if (colorString != null)
            {
                try
                {
                    var col = (Color) ColorConverter.ConvertFromString(colorString);
                    var brush = new SolidColorBrush(col);
                    if (!Colors.Contains(brush))
                    {
                        Colors.Add(brush);
                    }
                    _color = brush;
                }
                catch { }
            }
        }

        public void UpdateColorBasedOnCanvasBackground(VmColor backgroundColor)
        {
            SolidColorBrush newColor = Preview.ColorContrastHelper.UpdateColorBasedOnCanvasBackground(Color, backgroundColor.Color);
            // Matches on the color value rather than the brush instance, so an adjusted color that
            // is already in the palette reuses that entry instead of adding another.
            SolidColorBrush existingColor = Colors.FirstOrDefault(c => c.Color == newColor.Color);
            if (existingColor != null)
            {
                _color = existingColor;
            }
            else
            {
                Colors.Add(newColor);
                _color = newColor;
            }
            NotifyPropertyChanged(nameof(Color));
        }

        #region Commands
        public ICommand PickColor
        {
            get
            {
                // Created on first read and reused for every later read.
                if (_pickColor == null) _pickColor = new RelayCommand(x => OnPickColor(), null);
                return _pickColor;
            }
        }

        public void OnPickColor()
        {
            SolidColorBrush oldColorBrush = Color;
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog
            {
                Color = System.Drawing.Color.FromArgb(oldColorBrush.Color.A, oldColorBrush.Color.R,
                    oldColorBrush.Color.G, oldColorBrush.Color.B)
            };
            // Cancelling leaves Color and the palette unchanged; OK assigns through the Color
            // property, so the parent check runs.
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color newColor = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G,
                    colorDialog.Color.B);
                SolidColorBrush newColorBrush = new SolidColorBrush(newColor);
                if (!Colors.Contains(newColorBrush))
                {
                    Colors.Add(newColorBrush);
                }
                Color = newColorBrush;
            }
        }
        #endregion
    }
}
