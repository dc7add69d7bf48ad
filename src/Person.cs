/// <summary>
/// Plain name-and-age record that the key-value store tests serialize to JSON and back.
/// </summary>
public class Person
{
    public string Name;
    public int Age;
}
