// Stand-in for the outside ViewKit library (not served by any registry): the window base class
// whose Get/Set read and write the dependency properties that BetterDP registers by name.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ViewKit
{
    public class RoundedWindow : Window
    {
        /// <summary>
        /// Reads the dependency property named after the calling property.
        /// </summary>
        protected T Get<T>([CallerMemberName] string? name = null)
        {
            return (T)GetValue(Property(name));
        }

        /// <summary>
        /// Writes the dependency property named after the calling property, so bindings to that
        /// name see the value.
        /// </summary>
        protected void Set<T>(T value, [CallerMemberName] string? name = null)
        {
            SetValue(Property(name), value);
        }

        /// <summary>
        /// Finds the property registered under name by this type or one of its base types.
        /// </summary>
        DependencyProperty Property(string? name)
        {
            var descriptor = name == null ? null : DependencyPropertyDescriptor.FromName(name, GetType(), GetType());
            if (descriptor == null)
                throw new InvalidOperationException($"No dependency property {name} is registered for {GetType()}; mark it [DP] and call InitializeProperties first.");
            return descriptor.DependencyProperty;
        }
    }
}
