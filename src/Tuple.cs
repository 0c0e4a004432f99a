/// <summary>
/// Three values kept together. It lives in the global namespace, so it wins over System.Tuple where
/// both System and Drareria are imported.
/// </summary>
public class Tuple<T1, T2, T3>
{
    public T1 First;
    public T2 Second;
    public T3 Third;

    public Tuple(T1 first, T2 second, T3 third)
    {
        First = first;
        Second = second;
        Third = third;
    }
}
