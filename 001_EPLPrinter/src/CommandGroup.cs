using System.Collections.Generic;

/// <summary>
/// The commands of one label, in input order, as EntryParser groups them: from the label start
/// up to its print command, or up to the end of a stored form (FE).
/// </summary>
internal sealed class CommandGroup
{
    internal List<Dimensions> Commands = new List<Dimensions>();

    /// <summary>
    /// Counts of the counter (C) and variable (V) definitions of a stored form.
    /// </summary>
    internal int FieldCount;

    internal int NodeCount;

    /// <summary>
    /// True when the group stores or deletes forms (FS or FK).
    /// </summary>
    internal bool IsFormatBlock()
    {
        return Commands.Exists(c => c is FormatStartCommand || c is VariableCommand);
    }

    internal bool HasCommands()
    {
        return Commands.Count > 0;
    }

    /// <summary>
    /// The form recall (FR) of the group, or null.
    /// </summary>
    internal SkipCommand GetSkipCommand()
    {
        return Commands.Find(c => c is SkipCommand) as SkipCommand;
    }

    /// <summary>
    /// The number of labels the print command (P) asks for; 0 without one.
    /// </summary>
    internal int GetQuantity()
    {
        var print = Commands.Find(c => c is DimensionPair) as DimensionPair;
        return print == null ? 0 : print.GetWidth();
    }

    /// <summary>
    /// The variable data (?) of the group, or null.
    /// </summary>
    internal ContentCommand GetContent()
    {
        return Commands.Find(c => c is ContentCommand) as ContentCommand;
    }

    /// <summary>
    /// Copies the group and each of its commands, so that filling in a copy leaves the original
    /// unchanged.
    /// </summary>
    internal CommandGroup Clone()
    {
        var copy = new CommandGroup { FieldCount = FieldCount, NodeCount = NodeCount };
        foreach (var command in Commands)
        {
            copy.Commands.Add((Dimensions)command.CloneShallow());
        }

        return copy;
    }
}
