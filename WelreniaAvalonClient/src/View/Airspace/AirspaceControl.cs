/*
 * Marks the ancestor under which airspace content is hosted. AirspaceVisualComponent finds this
 * control up the visual tree on load and registers itself through VisualComponent. AirspaceView
 * passes it to the AirspaceWindow it creates. Assigning a different component raises
 * PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.Annotations;

namespace Welrenia.Avalon.Client.View.Airspace
{
    public class AirspaceControl : UserControl
    {
        private AirspaceVisualComponent _visualComponent;

        public bool IsUnclickable { get; set; }

        public AirspaceVisualComponent VisualComponent
        {
            get => _visualComponent;
            set
            {
                // AirspaceVisualComponent does not override Equals, so this is a reference check
                // and reassigning the same instance raises nothing.
                if (Equals(value, _visualComponent))
                {
                    return;
                }

                _visualComponent = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
