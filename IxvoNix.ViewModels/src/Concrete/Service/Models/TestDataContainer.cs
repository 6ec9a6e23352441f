/*
 * Holds one named property's type together with the values taken before and after a test, and
 * tells whether the two agree. The name and type are fixed by the constructor. The PreValue and
 * PostValue setters accept only values whose runtime type is exactly PropertyType. Validate
 * converts both values to that type and compares them with object.Equals.
 */
using System;

namespace IxvoNix.ViewModels.Concrete.Service.Models
{
    //Container na dane testowe
    public class TestDataContainer
    {
        private string propertyName = String.Empty;
        private Type propertyType;
        private object preValue;
        private object postValue;

        #region Public fields

        /// <summary>
        /// Nazwa 
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// Typ 
        /// </summary>
        public Type PropertyType
        {
            get { return propertyType; }
        }

        /// <summary>
        /// Wartość przed testem
        /// </summary>
        public object PreValue
        {
            get { return preValue; }
            set
            {
                // The check needs exact type equality, so an int given for a long property, or a
                // derived type, throws ArgumentException; a null value throws when GetType is
                // called.
                if (value.GetType() != PropertyType)
                    throw new ArgumentException();
                this.preValue = value;
            }
        }

        /// <summary>
        /// Wartość po teście
        /// </summary>
        public object PostValue
        {
            get { return postValue; }
            set
            {
                if (value.GetType() != PropertyType)
                    throw new ArgumentException();
                this.postValue = value;
            }
        }
        #endregion

        #region Constructors
        public TestDataContainer(string _propertyName, Type _propertyType)
        {
            propertyName = _propertyName;
            propertyType = _propertyType;
        }
        #endregion

        #region Method
        public bool Validate()
        {
            bool test = false;
            try
            {
                // Any exception from Convert.ChangeType is swallowed, so a failed conversion
                // counts as a mismatch and Validate never throws.
                test = Equals(Convert.ChangeType(PreValue, PropertyType), Convert.ChangeType(PostValue, PropertyType));
            }
            catch { }
            return test;
        }
        #endregion 
    }
}
