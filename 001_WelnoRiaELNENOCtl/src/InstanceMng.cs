/*
 * Hands callers the settings manager and the SD map manager through static calls. Each call just
 * returns what that class's own GetInstance yields, and this class keeps no state.
 */
namespace WelnoRia.ELNENO.Ctl {
    public static class InstanceMng {
        /* --------------------------------------------------------
         * ［名称］       SettingsInstance
         * ［処理概要］   設定管理クラスのインスタンス取得メソッド
         * ［引数]
         * ［戻り値]      設定管理クラスのインスタンス
         * -------------------------------------------------------- */
        public static SetFunc SettingsInstance() {
            // Delegates to SetFunc.GetInstance on every call, with no caching here.
            return (SetFunc.GetInstance());
        }

        /* --------------------------------------------------------
         * ［名称］       MapSDMngInstance
         * ［処理概要］   SDMap管理クラスのインスタンス取得メソッド
         * ［引数]
         * ［戻り値]      SDMap管理クラスのインスタンス
         * -------------------------------------------------------- */
        public static MapSDMng MapSDMngInstance() {
            return (MapSDMng.GetInstance());
        }
    }
}
