/*
 * Holds the shared machinery of the device test strategies. Reflection over properties marked
 * Parameter and Parameterizable fills an object graph with its declared minimum or maximum values,
 * compares two graphs, or copies values from one graph to another. Thin wrappers run the
 * configuration write and fetch tasks. Subclasses implement RunTestAsync and typically call a
 * Construct method, WriteConfigurationDataAsync, FetchConfigurationDataAsync and
 * DeepCompareParameters in that order, then CopyParameters to restore the start values. Every walk
 * descends into list items and into Parameterizable property values.
 */
using Common.Library.Attributes;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.IOTasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies
{
    public abstract class TestStrategyBase : ITestStrategy
    {
        public abstract Task<bool> RunTestAsync(ModuleBaseViewModel target);

        /// <summary>
        /// Sets every Parameter property to its attribute's MinValue, recursively. A null
        /// Parameterizable value fails the recursive call at GetType. Each recursive call logs its
        /// own line, so the log holds one entry per visited object.
        /// </summary>
        protected virtual void ConstructMinConfiguration(Object minObj)
        {
            Reporter.Log((Object)this, Core.LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");

            Type parentType = minObj.GetType();

            var enumerableObj = minObj as IEnumerable;

            // Items of a collection are visited first, and the collection object's own Parameter
            // and Parameterizable properties are still processed afterwards.
            if (enumerableObj != null)
            {
                foreach (var item in enumerableObj)
                {
                    ConstructMinConfiguration(item);
                }
            }


            var parameters = GetPropertiesWithAttribute(parentType, typeof(Parameter));

            foreach (var param in parameters)
            {
                // A Parameter attribute without a MinValue aborts the whole walk with
                // ArgumentNullException, and properties already set stay changed.
                var minValue = (param.GetCustomAttribute(typeof(Parameter)) as Parameter)?.MinValue;
                if (minValue == null)
                {
                    throw new ArgumentNullException(String.Format("NO MIN VALUE {0} on {1}", param.Name, param.DeclaringType));
                }
                // Convert.ChangeType converts the attribute value to the property type, so an int
                // MinValue of 0 becomes byte 0 on a byte property. A value outside the target
                // type's range raises OverflowException.
                param.SetValue(minObj, Convert.ChangeType(minValue, param.PropertyType));
            }

            var parameterizables = GetPropertiesWithAttribute(parentType, typeof(Parameterizable));

            foreach (var param in parameterizables)
            {
                ConstructMinConfiguration(param.GetValue(minObj));
            }
        }

        /// <summary>
        /// This mirrors ConstructMinConfiguration using MaxValue, with the same recursion, logging
        /// and exception on a missing value.
        /// </summary>
        protected virtual void ConstructMaxConfiguration(Object maxObj)
        {
            Reporter.Log((Object)this, Core.LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");

            Type parentType = maxObj.GetType();


            var enumerableObj = maxObj as IEnumerable;

            if (enumerableObj != null)
            {
                foreach (var item in enumerableObj)
                {
                    ConstructMaxConfiguration(item);
                }
            }

            var parameters = GetPropertiesWithAttribute(parentType, typeof(Parameter));

            foreach (var param in parameters)
            {
                var maxValue = (param.GetCustomAttribute(typeof(Parameter)) as Parameter)?.MaxValue;
                if (maxValue == null)
                {
                    throw new ArgumentNullException(String.Format("NO MAX VALUE {0} on {1}", param.Name, param.DeclaringType));
                }

                param.SetValue(maxObj, Convert.ChangeType(maxValue, param.PropertyType));
            }

            var parameterizables = GetPropertiesWithAttribute(parentType, typeof(Parameterizable));

            foreach (var param in parameterizables)
            {
                ConstructMaxConfiguration(param.GetValue(maxObj));
            }
        }

        /// <summary>
        /// Returns true when every Parameter property across the two graphs compares equal, and
        /// logs each comparison. Both null counts as equal and exactly one null as unequal, while
        /// differing runtime types throw ArgumentException.
        /// </summary>
        protected bool DeepCompareParameters(Object object_1, Object object_2)
        {
            if (object_1 == null && object_2 == null)
            {
                return true;
            }
            if (object_1 == null || object_2 == null)
            {
                return false;
            }

            if (object_1.GetType() != object_2.GetType())
            {
                throw new ArgumentException("Objects are not same type");
            }

            bool result = true;

            Type parentType = object_1.GetType();

            // Deep compares object in list
            if (object_1 is IList list_1 
                && object_2 is IList list_2)
            {
                // A count mismatch returns false without logging. With equal counts every element
                // is compared, without stopping at the first mismatch, so each difference is
                // logged. Lists return here, so a list's own properties are not compared.
                if (list_1.Count != list_2.Count)
                {
                    return false;
                }

                for (int i = 0, count = list_1.Count; i < count; ++i)
                {
                    result &= DeepCompareParameters(list_1[i], list_2[i]);
                }

                return result;
            }

            // Get all compareable properties of 1st object
            var parameters = GetPropertiesWithAttribute(parentType, typeof(Parameter));

            foreach (var param in parameters)
            {
                var object_1_value = param.GetValue(object_1);
                var object_2_value = param.GetValue(object_2);

                var success = Compare(object_1_value, object_2_value);

                // The first argument is labelled the fetched value and the second the set value,
                // so callers pass the read-back object first.
                Reporter.Log((Object)this, success ? Core.LOG_ENTRY_TYPE.INFO : Core.LOG_ENTRY_TYPE.ERROR,
                       $"Comparing {param.Name} in {param.DeclaringType} , Fetched value: {object_1_value}  Set value: {object_2_value}");

                result &= success;
            }

            // Deep compares parameterizable parameters
            var parameterizables = GetPropertiesWithAttribute(parentType, typeof(Parameterizable));

            foreach (var param in parameterizables)
            {
                result &= DeepCompareParameters(param.GetValue(object_1), param.GetValue(object_2));
            }

            return result;
        }

        /// <summary>
        /// Copies Parameter values from fromObj onto toObj, walking lists and Parameterizable
        /// properties the same way. Neither argument may be null, and differing runtime types throw
        /// ArgumentException.
        /// </summary>
        protected void CopyParameters(Object fromObj, Object toObj)
        {
            if (fromObj.GetType() != toObj.GetType())
            {
                throw new ArgumentException("Object are not same type");
            }

            Type parentType = fromObj.GetType();

            // Copies object in list
            if (fromObj is IList list_1
                && toObj is IList list_2)
            {
                // Lists of different sizes throw. With equal sizes, elements are copied pairwise
                // by index, and the list's own properties are still copied afterwards.
                if (list_1.Count != list_2.Count)
                    throw new ArgumentException("Lists are different size");

                for (int i = 0; i < list_1.Count; ++i)
                {
                    CopyParameters(list_1[i], list_2[i]);
                }
            }


            // Get all parameter properties of 1st object
            var parameters = GetPropertiesWithAttribute(parentType, typeof(Parameter));

            foreach (var param in parameters)
            {
                param.SetValue(toObj, param.GetValue(fromObj));
            }


            // Deep copies parameterizable parameters
            var parameterizables = GetPropertiesWithAttribute(parentType, typeof(Parameterizable));

            foreach (var param in parameterizables)
            {
                CopyParameters(param.GetValue(fromObj), param.GetValue(toObj));
            }
        }


        /// <summary>
        /// Type.GetProperties() without flags returns the public properties. The Where is deferred,
        /// so the filter reruns each time the result is enumerated.
        /// </summary>
        protected IEnumerable<PropertyInfo> GetPropertiesWithAttribute(Type objType, Type attribute)
        {
            var parameters = objType.GetProperties()
                                    .Where(x =>
                                        x.IsDefined(attribute, false));

            return parameters;

        }

        /// <summary>
        /// IComparable values are equal when CompareTo returns 0, so two separately boxed ints 5
        /// match. Anything else, including null on either side, falls to ==, which compares
        /// references on object operands: null with null gives true, null with a value gives false.
        /// </summary>
        protected bool Compare(Object value_1, Object value_2)
        {
            var icomparable_1 = value_1 as IComparable;
            var icomparable_2 = value_2 as IComparable;
            if (icomparable_1 != null && icomparable_2 != null)
            {
                return icomparable_1.CompareTo(icomparable_2) == 0;
            }
            return value_1 == value_2;
        }


        /// <summary>
        /// Each call uses a fresh ProgressObserver and no cancellation token, and the await passes
        /// any failure on to the caller. Subclasses can override this wrapper and the write wrapper
        /// to change how a test talks to the device.
        /// </summary>
        protected virtual async Task FetchConfigurationDataAsync(ConfigurationObject confObj)
        {
            Reporter.Log((Object)this, Core.LOG_ENTRY_TYPE.INFO, "Fetching configuration");
            await Tasks.FetchConfiguration(confObj, new ProgressObserver(), CancellationToken.None);
        }

        protected virtual async Task WriteConfigurationDataAsync(ConfigurationObject confObj)
        {
            Reporter.Log((Object)this, Core.LOG_ENTRY_TYPE.INFO, "Writing configuration");
            await Tasks.WriteConfiguration(confObj, new Core.DataIO.Progress.ProgressObserver(), CancellationToken.None);
        }
    }
}
