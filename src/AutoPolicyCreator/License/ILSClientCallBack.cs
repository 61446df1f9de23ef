namespace LocksmithCore
{
    /// <summary>
    /// ILSClientCallback service client call back
    /// </summary>
    public interface ILSClientCallback
    {
    }
}
