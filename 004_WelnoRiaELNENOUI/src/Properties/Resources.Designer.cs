namespace WelnoRia.ELNENO.UI.Properties {
    /// <summary>
    ///   厳密に型指定されたリソース クラス。文字列のローカライズなどを行います。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスを ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WelnoRia.ELNENO.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対して
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static System.Drawing.Icon apl_ico {
            get {
                object obj = ResourceManager.GetObject("apl_ico", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string Application_Name {
            get {
                return ResourceManager.GetString("Application_Name", resourceCulture);
            }
        }
        
        public static string Application_Version {
            get {
                return ResourceManager.GetString("Application_Version", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap B000a {
            get {
                object obj = ResourceManager.GetObject("B000a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B001a {
            get {
                object obj = ResourceManager.GetObject("B001a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B002a {
            get {
                object obj = ResourceManager.GetObject("B002a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B003a {
            get {
                object obj = ResourceManager.GetObject("B003a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B004a {
            get {
                object obj = ResourceManager.GetObject("B004a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B005a {
            get {
                object obj = ResourceManager.GetObject("B005a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B006a {
            get {
                object obj = ResourceManager.GetObject("B006a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B007a {
            get {
                object obj = ResourceManager.GetObject("B007a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B008a {
            get {
                object obj = ResourceManager.GetObject("B008a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B009a {
            get {
                object obj = ResourceManager.GetObject("B009a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B010a {
            get {
                object obj = ResourceManager.GetObject("B010a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B011a {
            get {
                object obj = ResourceManager.GetObject("B011a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B012a {
            get {
                object obj = ResourceManager.GetObject("B012a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B013a {
            get {
                object obj = ResourceManager.GetObject("B013a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B014a {
            get {
                object obj = ResourceManager.GetObject("B014a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B015a {
            get {
                object obj = ResourceManager.GetObject("B015a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B016a {
            get {
                object obj = ResourceManager.GetObject("B016a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B017a {
            get {
                object obj = ResourceManager.GetObject("B017a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B018a {
            get {
                object obj = ResourceManager.GetObject("B018a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B019a {
            get {
                object obj = ResourceManager.GetObject("B019a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B020a {
            get {
                object obj = ResourceManager.GetObject("B020a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B021a {
            get {
                object obj = ResourceManager.GetObject("B021a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B022a {
            get {
                object obj = ResourceManager.GetObject("B022a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B023a {
            get {
                object obj = ResourceManager.GetObject("B023a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B024a {
            get {
                object obj = ResourceManager.GetObject("B024a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B025a {
            get {
                object obj = ResourceManager.GetObject("B025a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B026a {
            get {
                object obj = ResourceManager.GetObject("B026a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B027a {
            get {
                object obj = ResourceManager.GetObject("B027a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B028a {
            get {
                object obj = ResourceManager.GetObject("B028a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B029a {
            get {
                object obj = ResourceManager.GetObject("B029a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B030a {
            get {
                object obj = ResourceManager.GetObject("B030a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B031a {
            get {
                object obj = ResourceManager.GetObject("B031a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B033a {
            get {
                object obj = ResourceManager.GetObject("B033a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B034a {
            get {
                object obj = ResourceManager.GetObject("B034a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B035a {
            get {
                object obj = ResourceManager.GetObject("B035a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B036a {
            get {
                object obj = ResourceManager.GetObject("B036a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B037a {
            get {
                object obj = ResourceManager.GetObject("B037a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B038a {
            get {
                object obj = ResourceManager.GetObject("B038a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B039a {
            get {
                object obj = ResourceManager.GetObject("B039a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B040a {
            get {
                object obj = ResourceManager.GetObject("B040a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B041a {
            get {
                object obj = ResourceManager.GetObject("B041a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B042a {
            get {
                object obj = ResourceManager.GetObject("B042a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B043a {
            get {
                object obj = ResourceManager.GetObject("B043a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B044a {
            get {
                object obj = ResourceManager.GetObject("B044a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B045a {
            get {
                object obj = ResourceManager.GetObject("B045a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B046a {
            get {
                object obj = ResourceManager.GetObject("B046a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B047a {
            get {
                object obj = ResourceManager.GetObject("B047a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B048a {
            get {
                object obj = ResourceManager.GetObject("B048a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B049a {
            get {
                object obj = ResourceManager.GetObject("B049a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B050a {
            get {
                object obj = ResourceManager.GetObject("B050a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B051a {
            get {
                object obj = ResourceManager.GetObject("B051a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B052a {
            get {
                object obj = ResourceManager.GetObject("B052a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B053a {
            get {
                object obj = ResourceManager.GetObject("B053a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B054a {
            get {
                object obj = ResourceManager.GetObject("B054a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B055a {
            get {
                object obj = ResourceManager.GetObject("B055a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B056a {
            get {
                object obj = ResourceManager.GetObject("B056a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B057a {
            get {
                object obj = ResourceManager.GetObject("B057a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B058a {
            get {
                object obj = ResourceManager.GetObject("B058a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B059a {
            get {
                object obj = ResourceManager.GetObject("B059a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B060a {
            get {
                object obj = ResourceManager.GetObject("B060a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B061a {
            get {
                object obj = ResourceManager.GetObject("B061a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B062a {
            get {
                object obj = ResourceManager.GetObject("B062a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B063a {
            get {
                object obj = ResourceManager.GetObject("B063a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B064a {
            get {
                object obj = ResourceManager.GetObject("B064a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B065a {
            get {
                object obj = ResourceManager.GetObject("B065a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B066a {
            get {
                object obj = ResourceManager.GetObject("B066a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B067a {
            get {
                object obj = ResourceManager.GetObject("B067a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B068a {
            get {
                object obj = ResourceManager.GetObject("B068a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B069a {
            get {
                object obj = ResourceManager.GetObject("B069a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B070a {
            get {
                object obj = ResourceManager.GetObject("B070a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B071a {
            get {
                object obj = ResourceManager.GetObject("B071a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B072a {
            get {
                object obj = ResourceManager.GetObject("B072a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B073a {
            get {
                object obj = ResourceManager.GetObject("B073a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B074a {
            get {
                object obj = ResourceManager.GetObject("B074a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B075a {
            get {
                object obj = ResourceManager.GetObject("B075a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B076a {
            get {
                object obj = ResourceManager.GetObject("B076a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B077a {
            get {
                object obj = ResourceManager.GetObject("B077a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B078a {
            get {
                object obj = ResourceManager.GetObject("B078a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B079a {
            get {
                object obj = ResourceManager.GetObject("B079a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B080a {
            get {
                object obj = ResourceManager.GetObject("B080a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B081a {
            get {
                object obj = ResourceManager.GetObject("B081a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B082a {
            get {
                object obj = ResourceManager.GetObject("B082a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B083a {
            get {
                object obj = ResourceManager.GetObject("B083a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B084a {
            get {
                object obj = ResourceManager.GetObject("B084a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B085a {
            get {
                object obj = ResourceManager.GetObject("B085a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B086a {
            get {
                object obj = ResourceManager.GetObject("B086a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B087a {
            get {
                object obj = ResourceManager.GetObject("B087a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B088a {
            get {
                object obj = ResourceManager.GetObject("B088a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B089a {
            get {
                object obj = ResourceManager.GetObject("B089a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B090a {
            get {
                object obj = ResourceManager.GetObject("B090a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B091a {
            get {
                object obj = ResourceManager.GetObject("B091a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B092a {
            get {
                object obj = ResourceManager.GetObject("B092a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B093a {
            get {
                object obj = ResourceManager.GetObject("B093a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B094a {
            get {
                object obj = ResourceManager.GetObject("B094a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B095a {
            get {
                object obj = ResourceManager.GetObject("B095a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B096a {
            get {
                object obj = ResourceManager.GetObject("B096a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B097a {
            get {
                object obj = ResourceManager.GetObject("B097a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B098a {
            get {
                object obj = ResourceManager.GetObject("B098a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B099a {
            get {
                object obj = ResourceManager.GetObject("B099a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B100a {
            get {
                object obj = ResourceManager.GetObject("B100a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B101a {
            get {
                object obj = ResourceManager.GetObject("B101a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B102a {
            get {
                object obj = ResourceManager.GetObject("B102a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B103a {
            get {
                object obj = ResourceManager.GetObject("B103a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B104a {
            get {
                object obj = ResourceManager.GetObject("B104a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B105a {
            get {
                object obj = ResourceManager.GetObject("B105a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B106a {
            get {
                object obj = ResourceManager.GetObject("B106a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B107a {
            get {
                object obj = ResourceManager.GetObject("B107a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B108a {
            get {
                object obj = ResourceManager.GetObject("B108a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap B109a {
            get {
                object obj = ResourceManager.GetObject("B109a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FileName_Help {
            get {
                return ResourceManager.GetString("FileName_Help", resourceCulture);
            }
        }
        
        public static string LBL_RSV {
            get {
                return ResourceManager.GetString("LBL_RSV", resourceCulture);
            }
        }
        
        public static string LBL200 {
            get {
                return ResourceManager.GetString("LBL200", resourceCulture);
            }
        }
        
        public static string LBL201 {
            get {
                return ResourceManager.GetString("LBL201", resourceCulture);
            }
        }
        
        public static string LBL202 {
            get {
                return ResourceManager.GetString("LBL202", resourceCulture);
            }
        }
        
        public static string LBL203 {
            get {
                return ResourceManager.GetString("LBL203", resourceCulture);
            }
        }
        
        public static string LBL300 {
            get {
                return ResourceManager.GetString("LBL300", resourceCulture);
            }
        }
        
        public static string LBL301 {
            get {
                return ResourceManager.GetString("LBL301", resourceCulture);
            }
        }
        
        public static string LBL302 {
            get {
                return ResourceManager.GetString("LBL302", resourceCulture);
            }
        }
        
        public static string LBL303 {
            get {
                return ResourceManager.GetString("LBL303", resourceCulture);
            }
        }
        
        public static string LBL304 {
            get {
                return ResourceManager.GetString("LBL304", resourceCulture);
            }
        }
        
        public static string LBL305 {
            get {
                return ResourceManager.GetString("LBL305", resourceCulture);
            }
        }
        
        public static string LBL401 {
            get {
                return ResourceManager.GetString("LBL401", resourceCulture);
            }
        }
        
        public static string LBL402 {
            get {
                return ResourceManager.GetString("LBL402", resourceCulture);
            }
        }
        
        public static string LBL403 {
            get {
                return ResourceManager.GetString("LBL403", resourceCulture);
            }
        }
        
        public static string LBL404 {
            get {
                return ResourceManager.GetString("LBL404", resourceCulture);
            }
        }
        
        public static string LBL405 {
            get {
                return ResourceManager.GetString("LBL405", resourceCulture);
            }
        }
        
        public static string LBL406 {
            get {
                return ResourceManager.GetString("LBL406", resourceCulture);
            }
        }
        
        public static string LBL407 {
            get {
                return ResourceManager.GetString("LBL407", resourceCulture);
            }
        }
        
        public static string LBL600 {
            get {
                return ResourceManager.GetString("LBL600", resourceCulture);
            }
        }
        
        public static string LBL700 {
            get {
                return ResourceManager.GetString("LBL700", resourceCulture);
            }
        }
        
        public static string LBL701 {
            get {
                return ResourceManager.GetString("LBL701", resourceCulture);
            }
        }
        
        public static string LBL702 {
            get {
                return ResourceManager.GetString("LBL702", resourceCulture);
            }
        }
        
        public static string LBL702_RSV {
            get {
                return ResourceManager.GetString("LBL702_RSV", resourceCulture);
            }
        }
        
        public static string LBL703 {
            get {
                return ResourceManager.GetString("LBL703", resourceCulture);
            }
        }
        
        public static string LBL703_NEW {
            get {
                return ResourceManager.GetString("LBL703_NEW", resourceCulture);
            }
        }
        
        public static string LBL703_NOW {
            get {
                return ResourceManager.GetString("LBL703_NOW", resourceCulture);
            }
        }
        
        public static string MSGE100 {
            get {
                return ResourceManager.GetString("MSGE100", resourceCulture);
            }
        }
        
        public static string MSGE101 {
            get {
                return ResourceManager.GetString("MSGE101", resourceCulture);
            }
        }
        
        public static string MSGE102 {
            get {
                return ResourceManager.GetString("MSGE102", resourceCulture);
            }
        }
        
        public static string MSGE900 {
            get {
                return ResourceManager.GetString("MSGE900", resourceCulture);
            }
        }
        
        public static string MSGI100 {
            get {
                return ResourceManager.GetString("MSGI100", resourceCulture);
            }
        }
        
        public static string MSGI100_DEL {
            get {
                return ResourceManager.GetString("MSGI100_DEL", resourceCulture);
            }
        }
        
        public static string MSGI100_RSV {
            get {
                return ResourceManager.GetString("MSGI100_RSV", resourceCulture);
            }
        }
        
        public static string MSGI101 {
            get {
                return ResourceManager.GetString("MSGI101", resourceCulture);
            }
        }
        
        public static string MSGI300 {
            get {
                return ResourceManager.GetString("MSGI300", resourceCulture);
            }
        }
        
        public static string MSGI400 {
            get {
                return ResourceManager.GetString("MSGI400", resourceCulture);
            }
        }
        
        public static string MSGI401 {
            get {
                return ResourceManager.GetString("MSGI401", resourceCulture);
            }
        }
        
        public static string MSGI402 {
            get {
                return ResourceManager.GetString("MSGI402", resourceCulture);
            }
        }
        
        public static string MSGI403 {
            get {
                return ResourceManager.GetString("MSGI403", resourceCulture);
            }
        }
        
        public static string MSGI404 {
            get {
                return ResourceManager.GetString("MSGI404", resourceCulture);
            }
        }
        
        public static string MSGI700 {
            get {
                return ResourceManager.GetString("MSGI700", resourceCulture);
            }
        }
        
        public static string MSGI701 {
            get {
                return ResourceManager.GetString("MSGI701", resourceCulture);
            }
        }
        
        public static string MSGI702 {
            get {
                return ResourceManager.GetString("MSGI702", resourceCulture);
            }
        }
        
        public static string MSGI703 {
            get {
                return ResourceManager.GetString("MSGI703", resourceCulture);
            }
        }
        
        public static string MSGQ200 {
            get {
                return ResourceManager.GetString("MSGQ200", resourceCulture);
            }
        }
        
        public static string MSGQ300 {
            get {
                return ResourceManager.GetString("MSGQ300", resourceCulture);
            }
        }
        
        public static string MSGQ301 {
            get {
                return ResourceManager.GetString("MSGQ301", resourceCulture);
            }
        }
        
        public static string MSGQ400 {
            get {
                return ResourceManager.GetString("MSGQ400", resourceCulture);
            }
        }
        
        public static string MSGQ401 {
            get {
                return ResourceManager.GetString("MSGQ401", resourceCulture);
            }
        }
        
        public static string MSGQ402 {
            get {
                return ResourceManager.GetString("MSGQ402", resourceCulture);
            }
        }
        
        public static string MSGQ403 {
            get {
                return ResourceManager.GetString("MSGQ403", resourceCulture);
            }
        }
        
        public static string MSGQ404 {
            get {
                return ResourceManager.GetString("MSGQ404", resourceCulture);
            }
        }
        
        public static string MSGQ405 {
            get {
                return ResourceManager.GetString("MSGQ405", resourceCulture);
            }
        }
        
        public static string MSGQ406 {
            get {
                return ResourceManager.GetString("MSGQ406", resourceCulture);
            }
        }
        
        public static string MSGQ407 {
            get {
                return ResourceManager.GetString("MSGQ407", resourceCulture);
            }
        }
        
        public static string MSGQ408 {
            get {
                return ResourceManager.GetString("MSGQ408", resourceCulture);
            }
        }
        
        public static string MSGQ700 {
            get {
                return ResourceManager.GetString("MSGQ700", resourceCulture);
            }
        }
        
        public static string MSGQ703 {
            get {
                return ResourceManager.GetString("MSGQ703", resourceCulture);
            }
        }
        
        public static string MSGW_DISK {
            get {
                return ResourceManager.GetString("MSGW_DISK", resourceCulture);
            }
        }
        
        public static string MSGW100 {
            get {
                return ResourceManager.GetString("MSGW100", resourceCulture);
            }
        }
        
        public static string MSGW101 {
            get {
                return ResourceManager.GetString("MSGW101", resourceCulture);
            }
        }
        
        public static string MSGW102 {
            get {
                return ResourceManager.GetString("MSGW102", resourceCulture);
            }
        }
        
        public static string MSGW103 {
            get {
                return ResourceManager.GetString("MSGW103", resourceCulture);
            }
        }
        
        public static string MSGW104 {
            get {
                return ResourceManager.GetString("MSGW104", resourceCulture);
            }
        }
        
        public static string MSGW105 {
            get {
                return ResourceManager.GetString("MSGW105", resourceCulture);
            }
        }
        
        public static string MSGW106 {
            get {
                return ResourceManager.GetString("MSGW106", resourceCulture);
            }
        }
        
        public static string MSGW107 {
            get {
                return ResourceManager.GetString("MSGW107", resourceCulture);
            }
        }
        
        public static string MSGW108 {
            get {
                return ResourceManager.GetString("MSGW108", resourceCulture);
            }
        }
        
        public static string MSGW109 {
            get {
                return ResourceManager.GetString("MSGW109", resourceCulture);
            }
        }
        
        public static string MSGW200 {
            get {
                return ResourceManager.GetString("MSGW200", resourceCulture);
            }
        }
        
        public static string MSGW201 {
            get {
                return ResourceManager.GetString("MSGW201", resourceCulture);
            }
        }
        
        public static string MSGW205 {
            get {
                return ResourceManager.GetString("MSGW205", resourceCulture);
            }
        }
        
        public static string MSGW206 {
            get {
                return ResourceManager.GetString("MSGW206", resourceCulture);
            }
        }
        
        public static string MSGW207 {
            get {
                return ResourceManager.GetString("MSGW207", resourceCulture);
            }
        }
        
        public static string MSGW208 {
            get {
                return ResourceManager.GetString("MSGW208", resourceCulture);
            }
        }
        
        public static string MSGW209 {
            get {
                return ResourceManager.GetString("MSGW209", resourceCulture);
            }
        }
        
        public static string MSGW210 {
            get {
                return ResourceManager.GetString("MSGW210", resourceCulture);
            }
        }
        
        public static string MSGW300 {
            get {
                return ResourceManager.GetString("MSGW300", resourceCulture);
            }
        }
        
        public static string MSGW301 {
            get {
                return ResourceManager.GetString("MSGW301", resourceCulture);
            }
        }
        
        public static string MSGW302 {
            get {
                return ResourceManager.GetString("MSGW302", resourceCulture);
            }
        }
        
        public static string MSGW303 {
            get {
                return ResourceManager.GetString("MSGW303", resourceCulture);
            }
        }
        
        public static string MSGW400 {
            get {
                return ResourceManager.GetString("MSGW400", resourceCulture);
            }
        }
        
        public static string MSGW401 {
            get {
                return ResourceManager.GetString("MSGW401", resourceCulture);
            }
        }
        
        public static string MSGW403 {
            get {
                return ResourceManager.GetString("MSGW403", resourceCulture);
            }
        }
        
        public static string MSGW404 {
            get {
                return ResourceManager.GetString("MSGW404", resourceCulture);
            }
        }
        
        public static string MSGW405 {
            get {
                return ResourceManager.GetString("MSGW405", resourceCulture);
            }
        }
        
        public static string MSGW407 {
            get {
                return ResourceManager.GetString("MSGW407", resourceCulture);
            }
        }
        
        public static string MSGW408 {
            get {
                return ResourceManager.GetString("MSGW408", resourceCulture);
            }
        }
        
        public static string MSGW409 {
            get {
                return ResourceManager.GetString("MSGW409", resourceCulture);
            }
        }
        
        public static string MSGW410 {
            get {
                return ResourceManager.GetString("MSGW410", resourceCulture);
            }
        }
        
        public static string MSGW411 {
            get {
                return ResourceManager.GetString("MSGW411", resourceCulture);
            }
        }
        
        public static string MSGW412 {
            get {
                return ResourceManager.GetString("MSGW412", resourceCulture);
            }
        }
        
        public static string MSGW413 {
            get {
                return ResourceManager.GetString("MSGW413", resourceCulture);
            }
        }
        
        public static string MSGW414 {
            get {
                return ResourceManager.GetString("MSGW414", resourceCulture);
            }
        }
        
        public static string MSGW415 {
            get {
                return ResourceManager.GetString("MSGW415", resourceCulture);
            }
        }
        
        public static string MSGW416 {
            get {
                return ResourceManager.GetString("MSGW416", resourceCulture);
            }
        }
        
        public static string MSGW417 {
            get {
                return ResourceManager.GetString("MSGW417", resourceCulture);
            }
        }
        
        public static string MSGW418 {
            get {
                return ResourceManager.GetString("MSGW418", resourceCulture);
            }
        }
        
        public static string MSGW419 {
            get {
                return ResourceManager.GetString("MSGW419", resourceCulture);
            }
        }
        
        public static string MSGW600 {
            get {
                return ResourceManager.GetString("MSGW600", resourceCulture);
            }
        }
        
        public static string MSGW601 {
            get {
                return ResourceManager.GetString("MSGW601", resourceCulture);
            }
        }
        
        public static string MSGW700 {
            get {
                return ResourceManager.GetString("MSGW700", resourceCulture);
            }
        }
        
        public static string MSGW701 {
            get {
                return ResourceManager.GetString("MSGW701", resourceCulture);
            }
        }
        
        public static string MSGW703 {
            get {
                return ResourceManager.GetString("MSGW703", resourceCulture);
            }
        }
        
        public static string MSGW704 {
            get {
                return ResourceManager.GetString("MSGW704", resourceCulture);
            }
        }
        
        public static string MSGW705 {
            get {
                return ResourceManager.GetString("MSGW705", resourceCulture);
            }
        }
        
        public static string MSGW706 {
            get {
                return ResourceManager.GetString("MSGW706", resourceCulture);
            }
        }
        
        public static string MSGW707 {
            get {
                return ResourceManager.GetString("MSGW707", resourceCulture);
            }
        }
        
        public static string MSGW708 {
            get {
                return ResourceManager.GetString("MSGW708", resourceCulture);
            }
        }
        
        public static string MSGW709 {
            get {
                return ResourceManager.GetString("MSGW709", resourceCulture);
            }
        }
        
        public static string MSGW710 {
            get {
                return ResourceManager.GetString("MSGW710", resourceCulture);
            }
        }
        
        public static string MSGW711 {
            get {
                return ResourceManager.GetString("MSGW711", resourceCulture);
            }
        }
        
        public static string MSGW712 {
            get {
                return ResourceManager.GetString("MSGW712", resourceCulture);
            }
        }
        
        public static string MSGW900 {
            get {
                return ResourceManager.GetString("MSGW900", resourceCulture);
            }
        }
        
        public static string MSGW901 {
            get {
                return ResourceManager.GetString("MSGW901", resourceCulture);
            }
        }
        
        public static string MSGW902 {
            get {
                return ResourceManager.GetString("MSGW902", resourceCulture);
            }
        }
        
        public static string MSGW903 {
            get {
                return ResourceManager.GetString("MSGW903", resourceCulture);
            }
        }
        
        public static string MSGW904 {
            get {
                return ResourceManager.GetString("MSGW904", resourceCulture);
            }
        }
        
        public static string MSGW905 {
            get {
                return ResourceManager.GetString("MSGW905", resourceCulture);
            }
        }
    }
}
