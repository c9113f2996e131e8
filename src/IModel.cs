namespace proxy2
{
    /// <summary>
    /// モデルのインターフェース
    /// </summary>
    public interface IModel
    {
    }
}
