// Stand-in for the outside BetterDP library (not served by any registry): the [DP] attribute and
// the registration of one dependency property per [DP] property, written from DevKit's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace BetterDP
{
    /// <summary>
    /// Marks a property to be backed by a dependency property of the same name and type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DPAttribute : Attribute
    {
        /// <summary>
        /// The property's value until one is set; null means the type's default.
        /// </summary>
        public object? DefaultValue { get; set; }
    }

    public static class DP
    {
        static readonly HashSet<Type> InitializedTypes = new HashSet<Type>();

        /// <summary>
        /// Registers the [DP] properties of the object's type and of its base types.
        /// </summary>
        public static void InitializeProperties(this DependencyObject dependencyObject)
        {
            InitializeProperties(dependencyObject.GetType());
        }

        /// <summary>
        /// Registers one dependency property, owned by the declaring type, for each [DP] property
        /// declared on type or its base types. Each type is registered once, however often it is
        /// called, since DependencyProperty.Register throws on a second registration.
        /// </summary>
        public static void InitializeProperties(Type type)
        {
            lock (InitializedTypes)
            {
                for (var current = type; current != null && current != typeof(DependencyObject); current = current.BaseType)
                {
                    if (!InitializedTypes.Add(current))
                        continue;

                    var properties = current.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    foreach (var property in properties)
                    {
                        var attribute = property.GetCustomAttribute<DPAttribute>();
                        if (attribute == null)
                            continue;

                        var propertyType = property.PropertyType;
                        var defaultValue = attribute.DefaultValue ?? (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
                        DependencyProperty.Register(property.Name, propertyType, current, new PropertyMetadata(defaultValue));
                    }
                }
            }
        }
    }
}
