using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BracketMaster.Services;

namespace BracketMaster.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every view model. It is created on first use of the type, after App has set
        /// the database paths.
        /// </summary>
        public static TourneyRepository Repository { get; } = new TourneyRepository();

        /// <summary>
        /// No ad unit ids ship with the app, so both stay empty.
        /// </summary>
        public string AdUnitId { get; set; } = string.Empty;
        public string AdInterstitualUnitId { get; set; } = string.Empty;
        public bool amazonStore = false;

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
