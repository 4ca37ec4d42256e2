using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalneVia
{
	/// <summary>
	/// Win32 Registry API を利用するメソッドを集めたクラスです。
	/// </summary>
	public class RegistryWin32
	{
		/// <summary>
		/// アクセス権限を表す列挙体です。
		/// </summary>
		[Flags]
		public enum REGSAM : uint
		{
			KEY_ALL_ACCESS = 0xF003F,
			KEY_CREATE_LINK = 0x0020,
			KEY_CREATE_SUB_KEY = 0x0004,
			KEY_ENUMERATE_SUB_KEYS = 0x0008,
			KEY_EXECUTE = 0x20019,
			KEY_NOTIFY = 0x0010,
			KEY_QUERY_VALUE = 0x0001,
			/// <summary>
			/// KEY_READ and KEY_EXECUTE share 0x20019, so Enum.ToString may print either name for
			/// that value.
			/// </summary>
			KEY_READ = 0x20019,
			KEY_SET_VALUE = 0x0002,
			KEY_WRITE = 0x20006,
			/// <summary>
			/// The WOW64 flags are OR-ed with an access right to choose the 32-bit or 64-bit
			/// registry view; pass at most one.
			/// </summary>
			KEY_WOW64_32KEY = 0x0200,
			KEY_WOW64_64KEY = 0x0100,
		}

		// HKEY の定義。
		public static readonly IntPtr HKEY_CLASSES_ROOT				= new IntPtr(unchecked((int)0x80000000));
		/// <summary>
		/// Each value is cast to int first, so a 64-bit process sign-extends it: 0x80000001 becomes
		/// 0xFFFFFFFF80000001, the form Windows uses for predefined keys. unchecked is needed
		/// because the literal exceeds int.MaxValue.
		/// </summary>
		public static readonly IntPtr HKEY_CURRENT_USER				= new IntPtr(unchecked((int)0x80000001));
		public static readonly IntPtr HKEY_LOCAL_MACHINE			= new IntPtr(unchecked((int)0x80000002));
		public static readonly IntPtr HKEY_USERS					= new IntPtr(unchecked((int)0x80000003));
		public static readonly IntPtr HKEY_PERFORMANCE_DATA			= new IntPtr(unchecked((int)0x80000004));
		public static readonly IntPtr HKEY_CURRENT_CONFIG			= new IntPtr(unchecked((int)0x80000005));
		public static readonly IntPtr HKEY_DYN_DATA					= new IntPtr(unchecked((int)0x80000006));
		public static readonly IntPtr HKEY_CURRENT_USER_LOCAL_SETTINGS = new IntPtr(unchecked((int)(0x80000007)));

		/// <summary>
		/// Private so the class is never instantiated; every member is static.
		/// </summary>
		private RegistryWin32()
		{
		}

		/// <summary>RegOpenKeyEx() : アクセス対象のレジストリキーを開き、そのハンドルを返す</summary>
		/// <remarks>win32 API : LONG RegOpenKeyEx(HKEY hKey, LPCTSTR lpSubKey, DWORD ulOptions, REGSAM samDesired, PHKEY phkResult)</remarks>
		[DllImport("advapi32.dll", CallingConvention = CallingConvention.Winapi)]
		public static extern int RegOpenKeyEx
		(
			IntPtr hKey,
			string lpSubKey,
			uint ulOptions,
			REGSAM samDesired,
			out IntPtr phkResult
		);

		/// <summary>RegCloseKey() : RegOpenKeyEx で開いたレジストリをクローズする</summary>
		/// <remarks>win32 API : LONG RegCloseKey(HKEY hKey)</remarks>
		[DllImport("advapi32.dll", CallingConvention = CallingConvention.Winapi)]
		public static extern int RegCloseKey
		(
			IntPtr hKey
		);

		/// <summary>
		/// アクセス対象のレジストリから文字列型の値を読み込むメソッドです。
		/// </summary>
		/// <remarks>win32 API : LONG RegQueryValueExW(HKEY hKey, LPCTSTR lpValueName, DWORD lpReserved, LPDWORD lpType, LPBYTE lpData, LPDWORD lpcbData);</remarks>
		[DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CallingConvention = CallingConvention.Winapi, SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern int RegQueryValueEx
		(
			IntPtr hKey,
			string lpValueName,
			int lpReserved,
			out uint lpType,
			StringBuilder lpData,
			ref uint lpcbData
		);

		/// <summary>
		/// アクセス対象のレジストリから値をバイト配列で読み込むメソッドです。
		/// </summary>
		/// <remarks>win32 API : LONG RegQueryValueEx(HKEY hKey, LPCTSTR lpValueName, DWORD lpReserved, LPDWORD lpType, LPBYTE lpData, LPDWORD lpcbData);</remarks>
		[DllImport("advapi32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true, CharSet = CharSet.Ansi)]
		public static extern int RegQueryValueEx
		(
			IntPtr hKey,
			string lpValueName,
			int lpReserved,
			out uint lpType,
			byte[] lpData,
			ref uint lpcbData
		);
	}
}
