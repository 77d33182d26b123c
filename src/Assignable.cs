/// <summary>
/// Contract for objects that can assign a value in the context of a Machine.
/// </summary>
public interface Assignable
{
    void assign(Machine m, System.Object value);
}
