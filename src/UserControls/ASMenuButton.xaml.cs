/*
 * A clickable menu button with visual states, a caption, a selectable icon and command support.
 * Mouse handlers switch states, and releasing the left button runs the bound command. Assigning
 * Command triggers CommandChanged, which moves the CanExecuteChanged subscription from the old
 * command to the new one. CanExecuteChanged then keeps IsEnabled in step with the command. SetIcon
 * shows only the icon grids whose names contain the chosen enum name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace iSMP3Configurator.UserControls
{
    public partial class ASMenuButton : UserControl, ICommandSource
    {
        /// <summary>
        /// The change callback runs on every new Command value, so the CanExecuteChanged
        /// subscription always follows the current command.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ASMenuButton), new PropertyMetadata(null, new PropertyChangedCallback(CommandChanged)));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ASMenuButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ASMenuButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof (string), typeof (ASMenuButton), new PropertyMetadata(""));



        public ASMenuButton()
        {
            InitializeComponent();
            // The control must be focusable, or Keyboard.Focus in the mouse-down handler has no
            // effect.
            Focusable = true;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOverState", true);
        }
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
         VisualStateManager.GoToState(this, "MouseLeaveState", true);   
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseDownState", true);
            Keyboard.Focus(this);
        }
        /// <summary>
        /// A RoutedCommand is checked and run against CommandTarget; any other ICommand gets only
        /// the parameter. When CanExecute returns false, nothing runs.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOverState", true);

            base.OnMouseLeftButtonUp(e);
            ICommand cmd = Command;
            object param = CommandParameter;
            IInputElement tgt = CommandTarget;

            RoutedCommand command = cmd as RoutedCommand;
            if (command != null && command.CanExecute(param, tgt))
            {
                command.Execute(param, tgt);
            }
            else if (cmd != null && cmd.CanExecute(param))
            {
                cmd.Execute(param);
            }
        }


        public enum MenuIcons
        {
            IconEmpty,
            IconOpen,
            IconNew,
            IconServer,
            IconSave,
            IconDeleteDevice,
            IconCopyDevice,
            IconCutDevice,
            IconPasteDevice,
            IconFileManager,
            IconHideConnection,
            IconShowConnection
        }

        /// <summary>
        /// Backing field for SetIcon; the getter returns it without reading IconGrid.
        /// </summary>
        MenuIcons MIcon;

        [System.ComponentModel.Category("iSProperties")]
        [System.ComponentModel.Description("Set the Icon of the Button")]
        public MenuIcons SetIcon
        {
            set
            {
                   MIcon = value;
                  
                    // Every child of IconGrid is cast to Grid, so a child of another type throws
                    // InvalidCastException. The first pass hides every grid, so if no name
                    // matches, no icon stays visible.
                    foreach(var child in IconGrid.Children)
                    {
                        var gChild = (Grid) child;
                        gChild.Visibility = Visibility.Hidden;
                    }
                    foreach(var child in IconGrid.Children)
                    {
                        var gChild = (Grid)child;
                        // This is a substring match: IconOpen shows any grid whose name contains
                        // "IconOpen", so more than one grid can become visible.
                        if (gChild.Name.Contains(MIcon.ToString()))
                            gChild.Visibility = Visibility.Visible;                        
                    }
            }
            get
            {
                return MIcon;
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        public string Caption
        {
            get
            {
                return (string) GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty,value);
            }
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ASMenuButton mic = (ASMenuButton)d;
            mic.HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }
        EventHandler CanExecuteChangedHandler = null;
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        // This does the actual command changing
        {
            // A fresh delegate for the same method and instance compares equal to the one added
            // earlier, so the -= on the old command removes that earlier subscription.
            EventHandler handler = new EventHandler(CanExecuteChanged);
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= handler;
            }
            CanExecuteChangedHandler = handler;

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += handler;
            }
        }

        /// <summary>
        /// IsEnabled is updated only while a Command is set; when Command is null, the current
        /// enabled state is left as it is.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            // This updates the control based on the underlying command
            if (Command != null)
            {
                RoutedCommand command = Command as RoutedCommand;
                if (command != null)
                {
                    IsEnabled = command.CanExecute(CommandParameter, CommandTarget);
                }
                else
                {
                    IsEnabled = Command.CanExecute(CommandParameter);
                }
            }
        }
    }
}
