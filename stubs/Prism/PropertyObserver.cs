// Stand-in for the Prism library (Prism.Commands.PropertyObserver, behind ObservesProperty): written
// from this client's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Prism.Commands;

/// <summary>
/// Watches every member of a chain such as () => a.b.c. Any node that implements
/// INotifyPropertyChanged is hooked for the member read from it; when that member changes, the
/// rest of the chain is re-hooked on the new value and the action runs. Nodes may be null.
/// </summary>
internal sealed class PropertyObserver
{
    private readonly MemberInfo _member;
    private readonly PropertyObserver _next;
    private readonly Action _action;
    private object _owner;

    private PropertyObserver(MemberInfo member, PropertyObserver next, Action action)
    {
        _member = member;
        _next = next;
        _action = action;
    }

    /// <summary>
    /// The chain must start at a captured object (such as this) or at a static member.
    /// </summary>
    public static PropertyObserver Observe<T>(Expression<Func<T>> propertyExpression, Action action)
    {
        var members = new List<MemberInfo>();
        var expression = propertyExpression.Body;
        if (expression is UnaryExpression { NodeType: ExpressionType.Convert } convert)
        {
            expression = convert.Operand;
        }

        while (expression is MemberExpression memberExpression)
        {
            members.Insert(0, memberExpression.Member);
            expression = memberExpression.Expression;
        }

        object root;
        if (expression == null)
        {
            root = null;
        }
        else if (expression is ConstantExpression constant)
        {
            root = constant.Value;
        }
        else
        {
            throw new NotSupportedException("Only member chains starting at a captured object or a static member can be observed.");
        }

        PropertyObserver first = null;
        for (var i = members.Count - 1; i >= 0; i--)
        {
            first = new PropertyObserver(members[i], first, action);
        }

        first?.Attach(root);
        return first;
    }

    private void Attach(object owner)
    {
        if (_owner is INotifyPropertyChanged oldSource)
        {
            oldSource.PropertyChanged -= OnPropertyChanged;
        }

        _owner = owner;
        if (_owner is INotifyPropertyChanged newSource)
        {
            newSource.PropertyChanged += OnPropertyChanged;
        }

        _next?.Attach(GetValue());
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _member.Name)
        {
            _next?.Attach(GetValue());
            _action();
        }
    }

    private object GetValue()
    {
        switch (_member)
        {
            case PropertyInfo property when _owner != null || property.GetMethod.IsStatic:
                return property.GetValue(_owner);
            case FieldInfo field when _owner != null || field.IsStatic:
                return field.GetValue(_owner);
            default:
                return null;
        }
    }
}
