/*
 * Base view model that gives each instance a random Guid and raises PropertyChanged for a named
 * property.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using PropertyChanged;

namespace RalveZo.Bento.UI
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public readonly Guid ViewModelGuid = Guid.NewGuid();

        public override int GetHashCode()
        {
            // The hash comes from the instance's own Guid, so it stays fixed for the object's
            // lifetime and does not depend on any property values.
            return ViewModelGuid.ToString().GetHashCode();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; called from a setter it names that property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
