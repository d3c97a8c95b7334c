/*
 * Base for every view model. It supplies an observable Title and IsBusy and resolves the shared
 * Sheet data store. Setters route through SetProperty, which writes the backing field and raises
 * PropertyChanged only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CurlDistance.Models;
using CurlDistance.Services;
using Xamarin.Forms;

namespace CurlDistance.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;
        /// <summary>
        /// Resolved from DependencyService on each access rather than cached.
        /// </summary>
        public IDataStore<Sheet> DataStore => DependencyService.Get<IDataStore<Sheet>>();
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

		private string title = string.Empty;
		public string Title
		{
			get => title;
			set => SetProperty(ref title, value);
		}

		/// <summary>
		/// Uses the default equality comparer, so setting an equal value returns false and raises
		/// nothing. onChanged runs before the notification, and CallerMemberName supplies the name
		/// of the property that called it.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copies the delegate first, so a handler removed after the null check cannot leave a
            // null to invoke.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
