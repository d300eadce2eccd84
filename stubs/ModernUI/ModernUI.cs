// Stand-in for the ModernUI.WPF library (FirstFloor.ModernUI.dll), which no package registry here
// serves. It holds only the members that HivModellingTool uses, written plainly: a window with link
// buttons over a content frame, a frame that loads a page, a tab with links, a dialog with a button
// row and a command base. It does not reproduce the library's look.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Navigation;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Presentation")]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>A named link to a page.</summary>
    public class Link
    {
        public string DisplayName { get; set; }
        public Uri Source { get; set; }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }

    /// <summary>A named group of links shown by a ModernWindow.</summary>
    public class LinkGroup
    {
        public LinkGroup()
        {
            Links = new LinkCollection();
        }

        public string DisplayName { get; set; }
        public LinkCollection Links { get; }
    }

    public class LinkGroupCollection : ObservableCollection<LinkGroup>
    {
    }

    /// <summary>An always enabled command that hands its parameter to OnExecute.</summary>
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OnExecute(parameter);
        }

        protected abstract void OnExecute(object parameter);
    }
}

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public object Content { get; set; }
    }
}

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class SourceEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Shows the page at Source. A page once loaded is kept and shown again when Source returns
    /// to it; with KeepsPages false every navigation loads a fresh instance of the page.
    /// </summary>
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(ModernFrame),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSourceChanged));

        private readonly Dictionary<Uri, object> _pages = new Dictionary<Uri, object>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public bool KeepsPages { get; set; } = true;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = (ModernFrame)d;
            var source = e.NewValue as Uri;
            object page = null;
            // Nothing is stored while KeepsPages is false, so the lookup then always misses.
            if (source != null && !frame._pages.TryGetValue(source, out page))
            {
                page = Application.LoadComponent(source);
                if (frame.KeepsPages)
                {
                    frame._pages[source] = page;
                }
            }
            frame.Content = page;
            frame.Navigated?.Invoke(frame, new NavigationEventArgs { Content = frame.Content });
        }
    }

    /// <summary>
    /// A window with a row of link buttons, one per link of its groups, over a frame named
    /// ContentFrame that shows ContentSource.
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ContentSourceProperty = DependencyProperty.Register("ContentSource", typeof(Uri), typeof(ModernWindow),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ModernWindow()
        {
            MenuLinkGroups = new LinkGroupCollection();
            Template = (ControlTemplate)XamlReader.Parse(
                "<ControlTemplate TargetType='Window' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:mui='clr-namespace:FirstFloor.ModernUI.Windows.Controls;assembly=FirstFloor.ModernUI'>" +
                "<Border Background='{TemplateBinding Background}'><AdornerDecorator><DockPanel>" +
                "<ItemsControl DockPanel.Dock='Top' ItemsSource='{Binding MenuLinkGroups, RelativeSource={RelativeSource TemplatedParent}}'>" +
                "<ItemsControl.ItemsPanel><ItemsPanelTemplate><StackPanel Orientation='Horizontal'/></ItemsPanelTemplate></ItemsControl.ItemsPanel>" +
                "<ItemsControl.ItemTemplate><DataTemplate><ListBox ItemsSource='{Binding Links}' DisplayMemberPath='DisplayName' SelectedValuePath='Source'" +
                " SelectedValue='{Binding ContentSource, RelativeSource={RelativeSource AncestorType=Window}}'>" +
                "<ListBox.ItemsPanel><ItemsPanelTemplate><StackPanel Orientation='Horizontal'/></ItemsPanelTemplate></ListBox.ItemsPanel></ListBox></DataTemplate></ItemsControl.ItemTemplate></ItemsControl>" +
                "<mui:ModernFrame x:Name='ContentFrame' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' Margin='8'" +
                " Source='{Binding ContentSource, RelativeSource={RelativeSource TemplatedParent}}'/>" +
                "</DockPanel></AdornerDecorator></Border></ControlTemplate>");
        }

        public LinkGroupCollection MenuLinkGroups { get; set; }

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }
    }

    /// <summary>
    /// A list of links beside a frame that shows the selected one.
    /// </summary>
    public class ModernTab : ContentControl
    {
        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register("SelectedSource", typeof(Uri), typeof(ModernTab),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedSourceChanged));

        public event EventHandler<SourceEventArgs> SelectedSourceChanged;

        public ModernTab()
        {
            _list = new ListBox { DisplayMemberPath = "DisplayName", SelectedValuePath = "Source", ItemsSource = new LinkCollection() };
            _list.SetBinding(Selector.SelectedValueProperty, new System.Windows.Data.Binding("SelectedSource") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            var frame = new ModernFrame { Margin = new Thickness(8, 0, 0, 0) };
            frame.SetBinding(ModernFrame.SourceProperty, new System.Windows.Data.Binding("SelectedSource") { Source = this });
            DockPanel.SetDock(_list, Dock.Left);
            Content = new DockPanel { Children = { _list, frame } };
        }

        private readonly ListBox _list;

        public LinkCollection Links
        {
            get { return (LinkCollection)_list.ItemsSource; }
        }

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        private static void OnSelectedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = (ModernTab)d;
            tab.SelectedSourceChanged?.Invoke(tab, new SourceEventArgs());
        }
    }

    public class ModernButton : Button
    {
    }

    /// <summary>
    /// A window that shows its content above a row of Buttons. The ready-made buttons set
    /// DialogResult (true for OK and Yes, false for No and Cancel), which closes the dialog.
    /// </summary>
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(IEnumerable<Button>), typeof(ModernDialog));

        public ModernDialog()
        {
            OkButton = CreateButton("ok", true);
            YesButton = CreateButton("yes", true);
            NoButton = CreateButton("no", false);
            CancelButton = CreateButton("cancel", false);
            Buttons = new[] { OkButton };
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Template = (ControlTemplate)XamlReader.Parse(
                "<ControlTemplate TargetType='Window' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                "<Border Background='{TemplateBinding Background}'><AdornerDecorator><DockPanel Margin='12'>" +
                "<ItemsControl DockPanel.Dock='Bottom' HorizontalAlignment='Right' Margin='0,12,0,0' ItemsSource='{Binding Buttons, RelativeSource={RelativeSource TemplatedParent}}'>" +
                "<ItemsControl.ItemsPanel><ItemsPanelTemplate><StackPanel Orientation='Horizontal'/></ItemsPanelTemplate></ItemsControl.ItemsPanel></ItemsControl>" +
                "<ContentPresenter/></DockPanel></AdornerDecorator></Border></ControlTemplate>");
        }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public Button OkButton { get; private set; }
        public Button YesButton { get; private set; }
        public Button NoButton { get; private set; }
        public Button CancelButton { get; private set; }

        private Button CreateButton(string content, bool result)
        {
            var button = new Button { Content = content, MinWidth = 65, Margin = new Thickness(4, 0, 0, 0) };
            button.Click += (s, e) => DialogResult = result;
            return button;
        }
    }
}
