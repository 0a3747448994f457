namespace lorlatra.tools
{
    /// <summary>
    /// 接口返回的统一结构：code 为 1 表示成功
    /// </summary>
    public class DataBase<T>
    {
        public int code { get; set; }
        public string msg { get; set; }
        public T data { get; set; }

        public bool isSucess => code == 1;
        public bool isFail => !isSucess;
    }
}
