/// <summary>
/// Sample object with fixed field values, used by the error-tracking test.
/// </summary>
public class DummyData
{
    public string name = "TestData";
    public int number = 10;
    public bool isAwesome = true;
}
