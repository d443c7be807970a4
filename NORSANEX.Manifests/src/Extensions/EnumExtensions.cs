using System;
using System.Linq;

namespace NORSANEX.Manifests.Extensions
{
    /// <summary>
    /// Looks up attributes on an enum member through reflection on its literal fields.
    /// </summary>
    internal static class EnumExtensions
    {
		/// <summary>
		/// Returns the attribute of the specified type that are attached to this <paramref name="enumValue"/>
		/// </summary>
		/// <typeparam name="TAttribute">
		/// The attribute class
		/// </typeparam>
		/// <param name="enumValue">
		/// The enum value
		/// </param>
		/// <returns>
		/// An instance of <typeparamref name="TAttribute"/> or <c>default</c>
		/// </returns>
		internal static TAttribute? GetAttribute<TAttribute>(this Enum enumValue)
			where TAttribute : Attribute =>
			(enumValue
				.GetType()
				.GetFields()
				.Where(candidate => (candidate.IsLiteral && (candidate.GetValue(null)?.Equals(enumValue) ?? false)))
				.FirstOrDefault()?
				.GetCustomAttributes(typeof(TAttribute), false))
				is object[] attributes
				&& attributes.Length > 0
			? attributes[0] as TAttribute ?? default(TAttribute)
			: default;
	}
}
