/*
 * Attribute that tags a property, field or parameter with a provider name. AllowMultiple lets one
 * target carry several provider names at once.
 */
using System;

namespace Welrenia.Avalon.Communication.Annotations;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class ValueProviderAttribute : Attribute
{
    public ValueProviderAttribute([NotNull] string name)
    {
        Name = name;
    }

    /// <summary>
    /// The name of the provider.
    /// </summary>
    [NotNull]
    public string Name { get; }
}
