namespace RalneVia.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalneVia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup のための現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Company_EN {
            get {
                return ResourceManager.GetString("Company_EN", resourceCulture);
            }
        }
        
        internal static string Company_JA {
            get {
                return ResourceManager.GetString("Company_JA", resourceCulture);
            }
        }
        
        internal static string Company_KO {
            get {
                return ResourceManager.GetString("Company_KO", resourceCulture);
            }
        }
        
        internal static string Company_ZH {
            get {
                return ResourceManager.GetString("Company_ZH", resourceCulture);
            }
        }
        
        internal static string DeactivateCode_EN {
            get {
                return ResourceManager.GetString("DeactivateCode_EN", resourceCulture);
            }
        }
        
        internal static string DeactivateCode_JA {
            get {
                return ResourceManager.GetString("DeactivateCode_JA", resourceCulture);
            }
        }
        
        internal static string DeactivateCode_KO {
            get {
                return ResourceManager.GetString("DeactivateCode_KO", resourceCulture);
            }
        }
        
        internal static string DeactivateCode_ZH {
            get {
                return ResourceManager.GetString("DeactivateCode_ZH", resourceCulture);
            }
        }
        
        internal static string DeactivateDate_EN {
            get {
                return ResourceManager.GetString("DeactivateDate_EN", resourceCulture);
            }
        }
        
        internal static string DeactivateDate_JA {
            get {
                return ResourceManager.GetString("DeactivateDate_JA", resourceCulture);
            }
        }
        
        internal static string DeactivateDate_KO {
            get {
                return ResourceManager.GetString("DeactivateDate_KO", resourceCulture);
            }
        }
        
        internal static string DeactivateDate_ZH {
            get {
                return ResourceManager.GetString("DeactivateDate_ZH", resourceCulture);
            }
        }
        
        internal static string LicenseCode_EN {
            get {
                return ResourceManager.GetString("LicenseCode_EN", resourceCulture);
            }
        }
        
        internal static string LicenseCode_JA {
            get {
                return ResourceManager.GetString("LicenseCode_JA", resourceCulture);
            }
        }
        
        internal static string LicenseCode_KO {
            get {
                return ResourceManager.GetString("LicenseCode_KO", resourceCulture);
            }
        }
        
        internal static string LicenseCode_ZH {
            get {
                return ResourceManager.GetString("LicenseCode_ZH", resourceCulture);
            }
        }
        
        internal static string PCCode_EN {
            get {
                return ResourceManager.GetString("PCCode_EN", resourceCulture);
            }
        }
        
        internal static string PCCode_JA {
            get {
                return ResourceManager.GetString("PCCode_JA", resourceCulture);
            }
        }
        
        internal static string PCCode_KO {
            get {
                return ResourceManager.GetString("PCCode_KO", resourceCulture);
            }
        }
        
        internal static string PCCode_ZH {
            get {
                return ResourceManager.GetString("PCCode_ZH", resourceCulture);
            }
        }
        
        internal static string Product_EN {
            get {
                return ResourceManager.GetString("Product_EN", resourceCulture);
            }
        }
        
        internal static string Product_JA {
            get {
                return ResourceManager.GetString("Product_JA", resourceCulture);
            }
        }
        
        internal static string Product_KO {
            get {
                return ResourceManager.GetString("Product_KO", resourceCulture);
            }
        }
        
        internal static string Product_ZH {
            get {
                return ResourceManager.GetString("Product_ZH", resourceCulture);
            }
        }
        
        internal static string SerialNumber_EN {
            get {
                return ResourceManager.GetString("SerialNumber_EN", resourceCulture);
            }
        }
        
        internal static string SerialNumber_JA {
            get {
                return ResourceManager.GetString("SerialNumber_JA", resourceCulture);
            }
        }
        
        internal static string SerialNumber_KO {
            get {
                return ResourceManager.GetString("SerialNumber_KO", resourceCulture);
            }
        }
        
        internal static string SerialNumber_ZH {
            get {
                return ResourceManager.GetString("SerialNumber_ZH", resourceCulture);
            }
        }
        
        internal static string User_EN {
            get {
                return ResourceManager.GetString("User_EN", resourceCulture);
            }
        }
        
        internal static string User_JA {
            get {
                return ResourceManager.GetString("User_JA", resourceCulture);
            }
        }
        
        internal static string User_KO {
            get {
                return ResourceManager.GetString("User_KO", resourceCulture);
            }
        }
        
        internal static string User_ZH {
            get {
                return ResourceManager.GetString("User_ZH", resourceCulture);
            }
        }
    }
}
