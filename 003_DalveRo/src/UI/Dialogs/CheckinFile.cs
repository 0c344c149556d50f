/*
 * Wraps an object from the data provider's object model and reaches its path and isSelected
 * members by reflection, so that WPF can bind to ShortName, FullName and IsSelected. The path is
 * read once, in the constructor. IsSelected goes to the wrapped object on every get and set, and
 * raises PropertyChanged only after a set succeeds. After Dispose drops the reference, IsSelected
 * reads false and writes are ignored.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;

namespace DalveRo.UI.Dialogs
{
    // A wrapper around of a checkin file info in the Data provider object model
    internal sealed class CheckinFile : INotifyPropertyChanged, IDisposable
    {
        private object fObject;
        private string fShortName;
        private string fFullName;

        public CheckinFile(object obj)
        {
            fObject = obj;
            // There is no catch here, so the constructor throws when obj is null, when obj has no
            // readable path property, or when that property is not a string.
            fFullName = (string)obj.GetType().InvokeMember("path",
                BindingFlags.GetProperty, null, obj, null);
            // For example, a path ending in docs\a.xml gives the ShortName a.xml.
            fShortName = System.IO.Path.GetFileName(fFullName);
        }

        public string ShortName { get { return fShortName; } }

        public string FullName { get { return fFullName; } }

        // It's the only time that the fObject (OM) is used, so be cafeul when set it
        public bool IsSelected
        {
            get
            {
                // Any reflection failure, such as a missing member, a non-bool value or a disposed
                // wrapper, is swallowed and reported as not selected.
                try
                {
                    return (bool)fObject.GetType().InvokeMember("isSelected",
                        BindingFlags.GetProperty, null, fObject, null);
                }
                catch (System.Exception)
                {

                }
                return false;
            }
            set
            {
                try
                {
                    fObject.GetType().InvokeMember("isSelected",
                        BindingFlags.SetProperty, null, fObject, new object[] { value });
                    // If the reflected setter throws, no change notification is raised.
                    OnPropertyChanged("IsSelected");
                }
                catch (System.Exception)
                {

                }
            }
        }
        #region public members

        /// <summary>
        /// Occurs when property value changed, external class can add listener
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region private members

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means the null check and the call use the same
            // delegate, even if a handler is removed in between.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IDisposable 成員

        public void Dispose()
        {
            fObject = null;
        }

        #endregion
    }
}
