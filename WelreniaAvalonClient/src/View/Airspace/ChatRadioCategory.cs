/*
 * Models one node of a chat radio menu tree, with a display Name, a short key in Index, and child
 * nodes. A node with no children is a leaf (IsFinal), and choosing it sends a message; a node with
 * children opens a submenu. The properties are plain auto-properties and raise no change
 * notification themselves.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Airspace;

public class ChatRadioCategory : INotifyPropertyChanged
{
    /// <summary>
    /// Starts as an empty list, so a node built from only a name and an index is a leaf.
    /// </summary>
    public List<ChatRadioCategory> Children { get; set; } = new List<ChatRadioCategory>();
    public string Index { get; set; }

    /// <summary>
    /// Recomputed on every read, so replacing Children changes whether the node is a leaf.
    /// </summary>
    public bool IsFinal => !Children.Any();

    public string Name { get; set; }

    public ChatRadioCategory()
    {
    }

    public ChatRadioCategory(string name, string index)
    {
        Name = name;
        Index = index;
    }

    public ChatRadioCategory(List<ChatRadioCategory> children) : this()
    {
        Children = children;
    }

    public ChatRadioCategory(string name, string index, List<ChatRadioCategory> children) : this()
    {
        Name = name;
        Children = children;
        Index = index;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Returns false and raises nothing when the default comparer finds the values equal.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
