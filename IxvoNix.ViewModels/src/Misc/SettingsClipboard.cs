/*
 * Copies the Copy-marked properties of one object to another of the same kind through the system
 * clipboard. Copy deep-clones each marked value into a list of Property pairs and places that list
 * on the clipboard. Paste reads the list back, checks that its Type and ParentType entries match
 * the target, then writes every other value into the target by reflection. Both report the outcome
 * through Reporter and return false instead of throwing.
 */
using Common.Library;
using Common.Library.Attributes;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace IxvoNix.ViewModels.Misc
{
    /// <summary>
    /// Copies properties marked with the Copy attribute between two ICopyable objects through the
    /// system clipboard. Clipboard calls need an STA thread.
    /// </summary>
    public static class SettingsClipboard
    {
        /// <summary>
        /// Clipboard format key; Copy checks for it and Paste looks up data under this same list
        /// type.
        /// </summary>
        static readonly Type PROPERTIES_CONTAINER_TYPE = typeof(List<Property>);

        static readonly Func<Property, bool> isTypeProperty = 
            prop => string.Equals(prop.PropertyInfo.Name, "Type");
        static readonly Func<Property, bool> isParentTypeProperty =
            prop => string.Equals(prop.PropertyInfo.Name, "ParentType");

        public static bool Copy(ICopyable inputObject)
        {
            try
            {
                // ToList runs the lazy gatherer at once, so values are cloned now and any failure
                // while cloning is caught below.
                var propreties = GetAllCopyableProperties(inputObject).ToList();

                if (propreties.Count <= 0)
                    throw new Exception(
                        $"Failed to gather properites from {inputObject.GetType()}");

                Clipboard.SetDataObject(propreties);
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Skopiowano ustawienia do schowka");

                // The result tells whether the list can be found on the clipboard again right
                // after being set, not merely that SetDataObject returned.
                return Clipboard.GetDataObject().GetDataPresent(PROPERTIES_CONTAINER_TYPE);
            }
            catch (Exception e)
            {
                Reporter.StatusError("Nie udało się skopiować ustawień");
                Reporter.LogError("Exception while copying", e);
                return false;
            }
        }

        public static bool Paste(ICopyable inputObject)
        {
            try
            {

                var dataObj = Clipboard.GetDataObject();

                if (!dataObj.GetDataPresent(PROPERTIES_CONTAINER_TYPE))
                    throw new Exception($"Data in cliboard do contain {PROPERTIES_CONTAINER_TYPE}");

                var propreties = dataObj.GetData(PROPERTIES_CONTAINER_TYPE) as List<Property>;

                if (propreties == null)
                    throw new Exception(
                        $"Clipboard contains {PROPERTIES_CONTAINER_TYPE} but return null, check if obj has [Serializable] attribute");

                // First throws when no Type or ParentType entry was copied, which lands in the
                // catch and returns false, so both must be marked for copying.
                var typeReference = propreties.First(isTypeProperty);
                var parentTypeRefernece = propreties.First(isParentTypeProperty);

                var objTypeCopied = typeReference.Value as Type;
                var objParentType = parentTypeRefernece.Value as Type;

                if (objTypeCopied != inputObject.Type || objParentType != inputObject.ParentType)
                    throw new Exception($"Types incompatible input type: {objTypeCopied}/{inputObject.Type}, parent type {objParentType}/{inputObject.ParentType}");

                // Removed so the two identity entries are not written back into the target by the
                // loop below.
                propreties.Remove(typeReference);
                propreties.Remove(parentTypeRefernece);

                // A SetValue that throws partway leaves the properties set before it already
                // changed, and the call still returns false.
                foreach (var propertyValuePair in propreties)
                    propertyValuePair.PropertyInfo.SetValue(inputObject, propertyValuePair.Value);

                Reporter.Status(APPLICATION_STATUS.NORMAL, "Poprawnie przekopiowano ustawienia");
                return true;

            }
            catch (Exception e)
            {
                Reporter.StatusError("Nie udało się przekopiować ustawień");
                Reporter.LogError("Pasting settings failed", e);
                return false;
            }
        }


        static IEnumerable<Property> GetAllCopyableProperties(object inputObj)
        {

            var type = inputObj.GetType();
            var propertyInfoCollection = type.GetProperties();

            foreach (var propInfo in propertyInfoCollection)
            {
                if (!propInfo.IsDefined(typeof(Copy), false))
                    continue;

                var propertyValue = Cloner.DeepClone(propInfo.GetValue(inputObj));
                yield return new Property(propInfo, propertyValue);
            }
        }
    }
}
