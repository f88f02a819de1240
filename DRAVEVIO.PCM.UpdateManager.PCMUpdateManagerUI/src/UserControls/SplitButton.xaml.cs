/*
 * Makes a WPF split button: a main button paired with a drop-down menu built from a string
 * dictionary. A click on the main button raises SplitBtnClick. The DropDown_MouseDown handler, or
 * the Up or Down key, rebuilds a ContextMenu from SplitBtnListBox and opens it under splitBtn.
 * Picking an item raises SplitBtnItemSelected, with the item's key as sender. Items are rebuilt on
 * every opening and cleared on close, and the menu's width follows the button's actual width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for SplitButton.xaml
    /// </summary>
    public partial class SplitButton : PcmUserControl, INotifyPropertyChanged
    {
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Registered with no metadata, so Text defaults to null.
      /// </summary>
      public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof (Text), typeof (string), typeof (SplitButton), (PropertyMetadata) null);
      /// <summary>
      /// Maps each menu item's Name (the key) to its shown header (the value). ShowMenu enumerates
      /// it on each opening, so it must be set before the menu can be opened.
      /// </summary>
      public static readonly DependencyProperty SplitBtnListBoxProperty = DependencyProperty.Register(
        nameof (SplitBtnListBox), typeof (Dictionary<string, string>), typeof (SplitButton), new PropertyMetadata((PropertyChangedCallback) null));
      /// <summary>
      /// Defaults to true.
      /// </summary>
      public static readonly DependencyProperty IsDropDownButtonProperty = DependencyProperty.Register(
        nameof (IsDropDownButton), typeof (bool), typeof (SplitButton), new PropertyMetadata((object) true));

      public bool IsDropDownButton
      {
        get => (bool) this.GetValue(SplitButton.IsDropDownButtonProperty);
        set => this.SetValue(SplitButton.IsDropDownButtonProperty, (object) value);
      }

      public Dictionary<string, string> SplitBtnListBox
      {
        get => (Dictionary<string, string>) this.GetValue(SplitButton.SplitBtnListBoxProperty);
        set => this.SetValue(SplitButton.SplitBtnListBoxProperty, (object) value);
      }

      public string Text
      {
        get => (string) this.GetValue(SplitButton.TextProperty);
        set => this.SetValue(SplitButton.TextProperty, (object) value);
      }

      /// <summary>
      /// Raised with the chosen item's key string as sender, not with this control.
      /// </summary>
      public EventHandler SplitBtnItemSelected { get; set; }

      public EventHandler SplitBtnClick { get; set; }

      public SplitButton()
      {
        this.InitializeComponent();
        // One ContextMenu is kept for the control's lifetime. Its items are rebuilt in ShowMenu
        // and removed when it closes.
        this.ContextMenu = new ContextMenu();
        this.ContextMenu.Closed += new RoutedEventHandler(this.ContextMenu_Closed);
        Binding binding = new Binding("ActualWidth")
        {
          Source = (object) this.splitBtn
        };
        // Bindings declared in the XAML resolve against this control's own properties, such as
        // Text.
        this.DataContext = (object) this;
        this.ContextMenu.HasDropShadow = false;
        // Binds the menu's width to splitBtn's ActualWidth, so the drop-down stays as wide as the
        // button when it is resized.
        this.ContextMenu.SetBinding(FrameworkElement.WidthProperty, (BindingBase) binding);
      }

      private void ResetMenu()
      {
        // Each item's Click handler is detached before the items are cleared, so discarded items
        // keep no handler pointing back to this control.
        foreach (MenuItem menuItem in (IEnumerable) this.ContextMenu.Items)
          menuItem.Click -= new RoutedEventHandler(this.ContextMenuItem_Click);
        this.ContextMenu.Items.Clear();
      }

      private void ContextMenu_Closed(object sender, RoutedEventArgs e) => this.ResetMenu();

      private void ShowMenu()
      {
        // Clearing first stops items from piling up: a three-entry dictionary opened twice still
        // yields three items, not six.
        this.ResetMenu();
        foreach (KeyValuePair<string, string> keyValuePair in this.SplitBtnListBox)
        {
          // The key goes into Name and is later passed as the sender of SplitBtnItemSelected. The
          // value is only shown as the header.
          MenuItem newItem = new MenuItem()
          {
            Header = (object) keyValuePair.Value,
            Name = keyValuePair.Key
          };
          newItem.Click += new RoutedEventHandler(this.ContextMenuItem_Click);
          this.ContextMenu.Items.Add((object) newItem);
        }
        this.ContextMenu.IsOpen = true;
        this.ContextMenu.Placement = PlacementMode.Bottom;
        this.ContextMenu.PlacementTarget = (UIElement) this.splitBtn;
      }

      private void DropDown_MouseDown(object sender, MouseButtonEventArgs e)
      {
        // The mouse-down is marked handled so it stops routing at this control once the menu
        // opens.
        e.Handled = true;
        this.ShowMenu();
      }

      private void SplitBtn_Click(object sender, RoutedEventArgs e)
      {
        EventHandler splitBtnClick = this.SplitBtnClick;
        if (splitBtnClick == null)
          return;
        splitBtnClick((object) this, e);
      }

      private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
      {
        MenuItem source = sender as MenuItem;
        EventHandler dropBtnItemSelected = this.SplitBtnItemSelected;
        if (dropBtnItemSelected == null)
          return;
        // Does nothing if no handler is set.
        dropBtnItemSelected((object) source.Name, e);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
        // Up and Down act the same way. If the menu is closed, they open it and focus the first
        // item so arrow keys then move within the menu. If it is already open, the key is only
        // marked handled.
        if (e.Key == Key.Down)
        {
          e.Handled = true;
          if (!this.ContextMenu.IsOpen)
          {
            this.ShowMenu();
            if (this.ContextMenu.Items.Count > 0)
              (this.ContextMenu.Items[0] as MenuItem).Focus();
          }
        }
        else if (e.Key == Key.Up)
        {
          e.Handled = true;
          if (!this.ContextMenu.IsOpen)
          {
            this.ShowMenu();
            if (this.ContextMenu.Items.Count > 0)
              (this.ContextMenu.Items[0] as MenuItem).Focus();
          }
        }
        else if (e.Key == Key.Escape)
        {
          // Escape closes an open menu, and ContextMenu_Closed then clears its items.
          e.Handled = true;
          if (this.ContextMenu.IsOpen)
            this.ContextMenu.IsOpen = false;
        }
        // Runs for every key, handled or not.
        base.OnKeyDown(e);
      }
    }
}
