using System;
using System.ComponentModel;

namespace BingModel
{
    // This file holds all the helper classes needed for the view model property change definition
    /// <summary>
    /// Base Object for Basic Framework
    /// </summary>
    public class BaseObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Pass the exact property name, or bindings to that property will not refresh.
        /// </summary>
        protected void NotifyPropertyChange(string propertyName)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
