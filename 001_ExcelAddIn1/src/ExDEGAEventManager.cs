using System;

namespace ExcelAddIn1
{
    /// <summary>
    /// Static hooks for the gene group menu; any subscriber stays attached for the life of the
    /// add-in.
    /// </summary>
    public static class ExDEGAEventManager
    {
        /// <summary>
        /// 遺伝子群選択メニュー - 登録 (遺伝子クラス名)
        /// </summary>
        public static Action<string> AddGeneGroupEvent;

        /// <summary>
        /// 遺伝子群選択メニュー - 除去 (遺伝子クラス名)
        /// </summary>
        public static Action<string> DelGeneGroupEvent;

        /// <summary>
        /// 遺伝子群選択メニュー - 更新
        /// </summary>
        public static Action UpdateGeneGroupEvent;

        /// <summary>
        /// 全遺伝子
        /// </summary>
        public static Action AllGeneEvent;
    }
}
