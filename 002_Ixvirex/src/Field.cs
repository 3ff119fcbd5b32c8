/// <summary>
/// Holds one string from construction and returns it unchanged from ToString.
/// </summary>
public class Field
{
    private readonly string parameter;
    public Field(string parameter)
    {
        this.parameter = parameter;
    }

    public override string ToString()
    {
        return this.parameter;
    }
}
