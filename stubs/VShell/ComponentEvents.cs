// Stand-in for the outside VShell interface library: the routed event by which a component asks its host for a folder.
using System.Windows;

namespace CryptoGateway.FileSystem.VShell
{
    public delegate void TransCompSelectFolderEventHandler(object sender, TransCompSelectFolderEventArgs e);

    public static class ComponentEvents
    {
        public static readonly RoutedEvent TransCompSelectFolderEvent = EventManager.RegisterRoutedEvent(
            "TransCompSelectFolder", RoutingStrategy.Bubble, typeof(TransCompSelectFolderEventHandler), typeof(ComponentEvents));
    }

    public class TransCompSelectFolderEventArgs : RoutedEventArgs
    {
        public TransCompSelectFolderEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public string EventTitle { get; set; }

        public string InitialFolderPath { get; set; }

        public string SelectedFolderPath { get; set; }

        public bool IsSelectionMade { get; set; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((TransCompSelectFolderEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
