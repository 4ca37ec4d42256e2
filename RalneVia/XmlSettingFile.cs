using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;

namespace RalneVia
{
	#region PackageInfoXmlクラス
	/// <summary>
	/// パッケージダウンロード情報のXMLファイルに対応するクラス
	/// </summary>
	[Serializable()]
	[XmlRoot ("node")]
	public class PackageInfo
	{
		/// <summary>
		/// 製品フォーム情報
		/// </summary>
		[XmlElement("node")]
		public List<ProductFormInfo> ProductFormInfos
		{
			get; set;
		}

		/// <summary>
		/// パッケージコード
		/// </summary>
		[XmlAttribute("code")]
		public string Code
		{
			get; set;
		}

		/// <summary>
		/// パッケージ名
		/// </summary>
		[XmlAttribute("name")]
		public string Name
		{
			get; set;
		}

		/// <summary>
		/// プロダクト表示・非表示
		/// </summary>
		[XmlAttribute("disp")]
		public bool Display
		{
			get; set;
		}
	}
	#endregion

	#region ProductFormInfo クラス
	/// <summary>
	/// パッケージダウンロード情報の製品フォーム情報に対応するクラス
	/// </summary>
	[Serializable()]
	public class ProductFormInfo
	{
		/// <summary>
		/// 通信タイプ情報
		/// </summary>
		[XmlElement("node")]
		public List<CommunicationInfo> CommunicationInfos
		{
			get; set;
		}

		/// <summary>
		/// 製品フォームコード
		/// </summary>
		[XmlAttribute("code")]
		public string Code
		{
			get; set;
		}

		/// <summary>
		/// 製品フォーム名
		/// </summary>
		[XmlAttribute("name")]
		public string Name
		{
			get; set;
		}

		/// <summary>
		/// プロダクトフォーム表示・非表示
		/// </summary>
		[XmlAttribute("disp")]
		public bool Display
		{
			get; set;
		}
	}
	#endregion

	#region CommunicationInfo クラス
	/// <summary>
	/// パッケージダウンロード情報の通信タイプ情報に対応するクラス
	/// </summary>
	[Serializable()]
	public class CommunicationInfo
	{
		/// <summary>
		/// プロダクトタイプ情報
		/// </summary>
		[XmlElement("node")]
		public List<ProductTypeInfo> ProductTypeInfos
		{
			get; set;
		}

		/// <summary>
		/// 通信タイプコード
		/// </summary>
		[XmlAttribute ("code")]
		public string Code
		{
			get; set;
		}

		/// <summary>
		/// 通信タイプ名
		/// </summary>
		[XmlAttribute("name")]
		public string Name
		{
			get; set;
		}

		/// <summary>
		/// 通信タイプ表示・非表示
		/// </summary>
		[XmlAttribute("disp")]
		public bool Display
		{
			get; set;
		}
	}
	#endregion

	#region ProductTypeInfo クラス
	/// <summary>
	/// パッケージダウンロード情報の通信により取得するファイルの情報に対応するクラス
	/// </summary>
	[XmlType("node")]
	public class ProductTypeInfo
	{
		/// <summary>
		/// 製品タイプコード
		/// </summary>
		[XmlAttribute ("code")]
		public string Code
		{
			get; set;
		}

		/// <summary>
		/// 製品タイプ名
		/// </summary>
		[XmlAttribute ("name")]
		public string Name
		{
			get; set;
		}

		/// <summary>
		/// プロダクトタイプ表示・非表示
		/// </summary>
		[XmlAttribute("disp")]
		public bool Display
		{
			get; set;
		}
	}
	#endregion

	#region ProductIdInfoクラス
	/// <summary>
	/// ライセンス存在確認、ライセンス登録時のXMLファイルに対応するクラス
	/// </summary>
	[Serializable()]
	[XmlRoot ("item")]
	public class ProductIdInfo
	{
		/// <summary>
		/// プロダクト情報
		/// </summary>
		[XmlElement("product_information")]
		public ProductInfo ProductInfo { get; set; }

		/// <summary>
		/// 制約情報
		/// </summary>
		[XmlElement("constraints")]
		public ConstraintsInfo ConstraintsInfo { get; set; }

		/// <summary>
		/// プロテクト情報
		/// </summary>
		[XmlElement ("protects")]
		public ProtectsInfo ProtectsInfo { get; set; }
	}
	#endregion

	#region ProductInfo クラス
	/// <summary>
	/// ProductIdInfoクラスが持つプロダクト情報のクラス
	/// </summary>
	public class ProductInfo
	{
		/// <summary>
		/// プロダクトID
		/// </summary>
		[XmlElement("id")]
		public string ProductId { get; set; } = string.Empty;

		/// <summary>
		/// プロダクト名
		/// </summary>
		[XmlElement("name")]
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// プロダクトの表示・非表示
		/// </summary>
		[XmlElement("disp")]
		public bool Display { get; set; } = true;

		/// <summary>
		/// プロダクトの説明
		/// </summary>
		[XmlElement("desc")]
		public string Description { get; set; } = string.Empty;

		/// <summary>
		/// インストール情報
		/// </summary>
		[XmlElement("install")]
		public InstallInfo InstallInfo { get; set; }
	}

	/// <summary>
	/// ProductInfoクラスが持つ情報のクラス
	/// </summary>
	public class InstallInfo
	{
		/// <summary>
		/// レジストリ情報
		/// </summary>
		[XmlElement("registries")]
		public RegistryGroup Registries { get; set; }
	}

	/// <summary>
	/// InstallInfoクラスが持つ情報のクラス
	/// </summary>
	public class RegistryGroup
	{
		/// <summary>
		/// レジストリ設定
		/// </summary>
		[XmlElement("registry")]
		public List<RegistrySetting> Registry { get; set; }

		/// <summary>
		/// 64bit環境にインストールする場合
		/// </summary>
		[XmlAttribute("use64")]
		public bool Use64 { get; set; }
	}

	/// <summary>
	/// 設定-Registriesが持つ情報のクラス
	/// </summary>
	public class RegistrySetting
	{
		/// <summary>
		/// レジストリのルート
		/// </summary>
		[XmlAttribute("root")]
		public string Root { get; set; }

		/// <summary>
		/// レジストリのキー
		/// </summary>
		[XmlAttribute("key")]
		public string Key { get; set; }

		/// <summary>
		/// レジストリのエントリ名
		/// </summary>
		[XmlAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// レジストリに登録する値
		/// </summary>
		[XmlAttribute("value")]
		public string Value { get; set; }

		/// <summary>
		/// 登録情報からレジストリキーオブジェクトを取得する
		/// </summary>
		/// <returns>レジストリキーオブジェクト</returns>
		public Microsoft.Win32.RegistryKey GetRegistryKey()
		{
			// レジストリキー
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
			// 文字列からRootキーを得る
			if (Microsoft.Win32.Registry.CurrentUser.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.CurrentUser;
			}
			else if (Microsoft.Win32.Registry.ClassesRoot.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.ClassesRoot;
			}
			else if (Microsoft.Win32.Registry.Users.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.Users;
			}
			else if (Microsoft.Win32.Registry.PerformanceData.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.PerformanceData;
			}
			else if (Microsoft.Win32.Registry.CurrentConfig.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.CurrentConfig;
			}
			else if (Microsoft.Win32.Registry.LocalMachine.Name == this.Root)
			{
				key = Microsoft.Win32.Registry.LocalMachine;
			}
			else
			{
				key = Microsoft.Win32.Registry.LocalMachine;
			}
			return key;
		}
	}

	/// <summary>
	/// ProductIdInfoクラスが持つ制約情報のクラス
	/// </summary>
	public class ConstraintsInfo
	{
		/// <summary>
		/// 制約リストの要素
		/// </summary>
		[XmlElement("constraint")]
		public List<XmlInfo> ConstraintInfo { get; set; } = new List<XmlInfo>();
	}

	/// <summary>
	/// ConstraintsInfo.ConstraintListが持つ制約情報のクラス
	/// </summary>
	public class XmlInfo
	{
		/// <summary>
		/// 制約チェックタイプによって以下のように指定します
		/// ■OSの場合 ： "os"
		/// ■OSバージョンの場合 ： "os_version"
		/// ■CPUの場合 ： "cpu"
		/// </summary>
		[XmlAttribute("type")]
		public string Type { get; set; }

		/// <summary>
		/// 制約チェックタイプによって以下のように指定します
		/// ■OSの場合 ： "majour" or "minor"
		/// </summary>
		[XmlAttribute("item")]
		public string Item { get; set; }

		/// <summary>
		/// 制約チェックタイプによって以下のように指定します
		/// ■OSの場合
		///	　・32bitの場合：　"32"
		///　　・64bitの場合：　"64"
		/// ■OSバージョンの場合
		///　　・Windows XPの場合：　"5.1"
		///　　・Windows 7の場合：　"6.1"
		///　　・Windows 8の場合：　"6.3"
		///　　・Windows 8.1の場合：　"6.3"
		/// ■CPUの場合
		/// 　・クアッドコアの場合：　"4"
		/// 　・デュアルコアの場合： "2"
		/// 　・シングルコアの場合： "1"
		/// </summary>
		[XmlAttribute("value")]
		public string Value { get; set; }
	}

	/// <summary>
	/// ProductIdInfoクラスが持つプロテクト情報のクラス
	/// </summary>
	public class ProtectsInfo
	{
		/// <summary>
		/// 親ライセンスの情報
		/// </summary>
		[XmlElement("protect")]
		public LicenseInfo Licenses { get; set; }

		/// <summary>
		/// 製番フォーマット情報
		/// </summary>
		[XmlElement("serial")]
		public SerialInfo SerialInfo { get; set; } = new SerialInfo();

		/// <summary>
		/// サブライセンスの情報
		/// </summary>
		[XmlElement("subprotect")]
		public SubLicenseInfo SubLicenses { get; set; } = new SubLicenseInfo();
	}

	/// <summary>
	/// ProductIdInfo.ProtectInfoが持つシリアルフォーマット情報のクラス
	/// </summary>
	public class SerialInfo
	{
		/// <summary>
		/// 機能シリアルの新キーコード判定用のフォーマット
		/// </summary>
		[XmlAttribute("format")]
		public string Format { get; set; } = string.Empty;
	}

	/// <summary>
	/// ProductIdInfo.ProtectInfoが持つ親ライセンス情報のクラス
	/// </summary>
	[Serializable()]
	[XmlRoot ("protect")]
	public class LicenseInfo
	{
		/// <summary>
		/// ライセンスのプロダクトID
		/// </summary>
		[XmlAttribute("productId")]
		public string ProductId { get; set; }

		/// <summary>
		/// 親ライセンスの種類
		/// </summary>
		[XmlAttribute("type")]
		public string LicenseType { get; set; } = string.Empty;

		/// <summary>
		/// ライセンスの期間の単位
		/// ・0：未指定
		/// ・1：年
		/// ・2：月
		/// ・3：日
		/// </summary>
		[XmlAttribute("term_unit")]
		public int TermUnit { get; set; }

		/// <summary>
		/// ライセンスの期間の値
		/// </summary>
		[XmlAttribute("term_value")]
		public int TermValue { get; set; } = 1;
	}

	/// <summary>
	/// ProductIdInfo.ProtectInfoが持つサブライセンス情報のクラス
	/// </summary>
	public class SubLicenseInfo
	{
		/// <summary>
		/// サブライセンスの情報
		/// </summary>
		[XmlElement("protect")]
		public List<LicenseInfo> Licenses { get; set; } = new List<LicenseInfo>();
	}
	#endregion

	#region RegistInfo クラス
	/// <summary>
	/// ライセンスの登録情報を保管するクラス
	/// </summary>
	[Serializable ()]
	[XmlRoot ("item")]
	public class RegistInfo
	{
		/// <summary>
		/// ライセンスの製品ID
		/// </summary>
		[XmlElement("id")]
		public string ProductId { get; set; } = string.Empty;

		/// <summary>
		/// ユーザー名
		/// </summary>
		[XmlElement("user")]
		public string UserName { get; set; } = string.Empty;

		/// <summary>
		/// 法人名
		/// </summary>
		[XmlElement("company")]
		public string CompanyName { get; set; } = string.Empty;

		/// <summary>
		/// 製品名
		/// </summary>
		[XmlIgnore]
		public string ProductName { get; set; } = string.Empty;

		/// <summary>
		/// 製番
		/// </summary>
		[XmlElement("serial")]
		public string SerialNo { get; set; } = string.Empty;

		/// <summary>
		/// PCコード
		/// </summary>
		[XmlElement("pccode")]
		public string PcCode { get; set; } = string.Empty;

		/// <summary>
		/// ライセンスコード
		/// </summary>
		[XmlElement("license")]
		public string LicenseCode { get; set; } = string.Empty;

		/// <summary>
		/// 試用シリアル
		/// </summary>
		[XmlIgnore]
		public string TrialId { get; set; }

		/// <summary>
		/// 試用の延長可否
		/// </summary>
		[XmlElement("expiration")]
		public bool Expiration { get; set; } = false;

		/// <summary>
		/// Copy処理
		/// </summary>
		/// <returns>RegistInfo / 自分のクラス</returns>
		public RegistInfo Copy()
		{
			return new RegistInfo()
			{
				ProductId = this.ProductId,
				UserName = this.UserName,
				CompanyName = this.CompanyName,
				ProductName = this.ProductName,
				SerialNo = this.SerialNo,
				PcCode = this.PcCode,
				LicenseCode = this.LicenseCode,
				TrialId = this.TrialId,
				Expiration = this.Expiration
			};
		}
	}
	#endregion

	#region HistoryInfo クラス
	/// <summary>
	/// 入力履歴のXMLファイルに対応するクラス
	/// </summary>
	[Serializable()]
	[XmlRoot ("history")]
	public class HistoryInfo
	{
		/// <summary>
        /// 入力履歴情報
        /// </summary>
        [XmlElement("input")]
        public InputInfo InputInfo { get; set; }
	}

	/// <summary>
	/// HistoryInfoクラスが持つ入力履歴情報のクラス
	/// </summary>
	public class InputInfo
	{
		/// <summary>
		/// ユーザー名
		/// </summary>
		[XmlElement("user")]
		public string User { get; set; } = string.Empty;

		/// <summary>
		/// 法人名
		/// </summary>
		[XmlElement("company")]
		public string Company { get; set; } = string.Empty;
	}
	#endregion

	#region XmlUtil 補足クラス
	public static class XmlUtil
	{
		/// <summary>
		/// SearchPatternに合致するXMLファイルを逆シリアル化したオブジェクトを取得する
		/// </summary>
        /// <param name="folderPath">対象のフォルダパス</param>
		/// <param name="filePattern">XMLファイルを抽出するためのパターン</param>
		/// <param name="T">取得するオブジェクトのクラス型</param>
		/// <returns></returns>
		public static List<object> ReadXml(string folderPath, string filePattern, System.Type T)
		{
			if (!Directory.Exists(folderPath))
			{
				return null;
			}

			List<object> ret = new List<object>();
			foreach (string path in Directory.GetFiles(folderPath, filePattern))
			{
				try
				{
					//XmlSerializerオブジェクトを作成
					XmlSerializer serializer = new XmlSerializer(T);
					//読み込むファイルを開く
					using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
					using (StreamReader sr = new StreamReader(fs))
					{
						//XMLファイルから読み込み、逆シリアル化する
						object install = serializer.Deserialize(sr);
						ret.Add(install);
					}
				}
				catch
				{
					continue;
				}
			}
			return ret;
		}

		/// <summary>
		/// XMLファイルを逆シリアル化したオブジェクトを取得する
		/// </summary>
		/// <param name="filePath">XMLファイルのパス</param>
		/// <param name="T">取得するオブジェクトのクラス型</param>
		/// <returns></returns>
		public static object ReadXml(string filePath, System.Type T)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}

			try
			{
				//XmlSerializerオブジェクトを作成
				XmlSerializer serializer = new XmlSerializer(T);
				//読み込むファイルを開く
				using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				using (StreamReader sr = new StreamReader(fs))
				{
					//XMLファイルから読み込み、逆シリアル化して返す
					return serializer.Deserialize(sr);
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// 指定したクラスのオブジェクトをXMLファイルに書き出す
		/// </summary>
		/// <param name="filePath">XMLファイルのパス</param>
		/// <param name="info">書き出す情報のオブジェクト</param>
		/// <param name="T">書き出す情報のクラス型</param>
		/// <returns></returns>
		public static bool WriteXml(string filePath, object info, System.Type T)
		{
			try
			{
				//XmlSerializerオブジェクトを作成
				XmlSerializer serializer = new XmlSerializer(T);
				//書き込むファイルを閉く
				using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
				using (StreamWriter sw = new StreamWriter(fs))
				{
					//XMLファイルに保存する
					serializer.Serialize(sw, info);
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 圧縮して書き出されたバイナリファイルを逆シリアル化し、
		/// 取得したオブジェクトを返す。
		/// </summary>
		/// <param name="filePath">バイナリファイルのパス</param>
		/// <returns></returns>
		public static object ReadBinZip(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}

			try
			{
				object obj = null;
				using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				using (DeflateStream ds = new DeflateStream(fs, CompressionMode.Decompress))
				{
					//BinaryFormatterを作成（設定ファイルの型だけを許す）
					BinaryFormatter bf = new BinaryFormatter() { Binder = new SettingTypeBinder() };
					//バイナリファイルを逆シリアル化する
					obj = bf.Deserialize(ds);
				}
				return obj;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 指定したオブジェクトを圧縮したバイナリファイルに書き出す
		/// </summary>
		/// <param name="filePath">バイナリファイルのパス</param>
		/// <param name="info">書き出したいオブジェクト</param>
		/// <returns></returns>
		public static bool WriteBinZip(string filePath, object info)
		{
			try
			{
				//バイナリファイルを開く
				using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
				using (DeflateStream ds = new DeflateStream(fs, CompressionMode.Compress, true))
				{
					//BinaryFormatterオブジェクトを作成
					BinaryFormatter bf = new BinaryFormatter();
					//バイナリファイルに保存する
					bf.Serialize(ds, info);
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// このライブラリの設定クラス、文字列・数値とそれらのList・配列以外の型を逆シリアル化させない
		/// </summary>
		private sealed class SettingTypeBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, true);
				if (!IsSettingType(type))
				{
					throw new SerializationException(typeName);
				}
				return type;
			}

			private static bool IsSettingType(Type type)
			{
				if (type.IsArray)
				{
					return IsSettingType(type.GetElementType());
				}
				if (type.IsGenericType)
				{
					return type.GetGenericTypeDefinition() == typeof(List<>) && IsSettingType(type.GetGenericArguments()[0]);
				}
				return type.Assembly == typeof(XmlUtil).Assembly || type.IsPrimitive || type == typeof(string);
			}
		}
	}
	#endregion
}
