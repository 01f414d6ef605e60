/// <summary>
/// Array helpers for the GUI code: Add returns a new array with item appended.
/// </summary>
public static class ArrayExtensions
{
    public static T[] Add<T>(T[] array, T item)
    {
        T[] result = new T[array.Length + 1];
        System.Array.Copy(array, result, array.Length);
        result[array.Length] = item;
        return result;
    }
}
