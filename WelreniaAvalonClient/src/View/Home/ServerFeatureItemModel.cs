using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Group;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// One EAvalonFeature of the server and whether it is switched on.
    /// </summary>
    public class ServerFeatureItemModel : INotifyPropertyChanged
    {
        private string _description;
        private EAvalonFeature _feature;
        private bool _isEnabled;
        private string _name;

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public EAvalonFeature Feature
        {
            get => _feature;
            set
            {
                if (value == _feature) return;
                _feature = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value == _isEnabled) return;
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
