/*
 * Base for view models: subclasses call the protected helper with a property name to raise
 * PropertyChanged for subscribers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VALLEMEX.ViewModels
{
    public class BaseViewModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(String propertyName)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
