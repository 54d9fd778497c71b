using GARBEMEX.Common;

namespace GARBEMEX.Service.CooperationShutdown
{
    /// <summary>
    /// 主サーバから副サーバへ送るイベント(System.Text.Json で {"Event":番号} に変換)
    /// </summary>
    public class CooperationData
    {
        public Word Event { get; set; }
    }
}
