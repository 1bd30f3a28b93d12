/*
 * Wraps the nmnative.dll sector and record functions for an SD card addressed by a drive
 * character, turning fixed byte layouts into strings, hashtables and structs. Readers pull
 * identification bytes from fixed sectors (GetKikiInfo, GetMapSDIdInfo, CheckMapSD, GetMPD).
 * Writers push a three-value record through UpdateMap, a keyed PSEC_SMD record through
 * ReadSMD/WriteSMD, and a signed, checksummed ID block built by Create_MapID through WriteSector.
 * The class keeps no changing state; every sector number, offset and size is a constant. Apart
 * from the extern declarations and SetSector, each public method logs its inputs and the native
 * return code, and rethrows failures as NMException: NO_MEMORY for OutOfMemoryException, NO_IO for
 * IOException, UNEXPECTED otherwise.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using WelnoRia.ELNENO;

namespace WelnoRia.ELNENO.Util
{
	/// <summary>
	/// NmNativeデリゲータクラス
	/// </summary>
	public class NmNativeIF
	{
		/// <summary>
		/// セクタ読取り区分
		/// </summary>
		private const int	SD_READ_ALL		= 0;			// 全読み込み
		/// <summary>
		/// SD_READ_PART makes ReadSector use the start index and size; calls using SD_READ_ALL pass
		/// 0 for both.
		/// </summary>
		private const int	SD_READ_PART	= 1;			// 一部読み込み

		/// <summary>
		/// セクタ開始番号
		/// </summary>
		private const int	APPINFO_OFFSET	= 800784;		// DRAMERIOIDセクタ
		/// <summary>
		/// Base sector for GetMPD and for the three ID sectors that SetMapUpdateID writes at fixed
		/// distances past it.
		/// </summary>
		private const int	MPD_OFFSET		= 800775;		// 旧GPセクタ

		/// <summary>
		/// MAP-SD識別用文字列
		/// </summary>
		private const string	MAP_SD_CHECK_STRING	= "DRAMERIO ID";

		/// <summary>
		/// MAP-SD識別情報定義
		/// </summary>
		private const int	MAP_SD_CHECK_OFFSET		= 2;		// Sector番号
		/// <summary>
		/// The 11-byte check field ("DRAMERIO ID") at the start of sector 2.
		/// </summary>
		private const int	MAP_SD_CHECK_STARTINDEX	= 0;		// 開始位置
		/// <summary>
		/// Equals the 11-character length of MAP_SD_CHECK_STRING, so CheckMapSD can match only when
		/// all 11 bytes read are non-zero and spell that string.
		/// </summary>
		private const int	MAP_SD_CHECK_SIZE		= 11;		// サイズ
		/// <summary>
		/// Within the DRAMERIOID sector, bytes 16..27 hold an 8-byte model field followed by a
		/// 4-byte serial field.
		/// </summary>
		private const int	MAP_SD_INFO_STARTINDEX	= 16;		// 開始位置
		/// <summary>
		/// 12 = MAP_SD_MAC_SIZE + MAP_SD_SERIAL_SIZE, so the two fields fill the buffer read by
		/// GetMapSDIdInfo exactly.
		/// </summary>
		private const int	MAP_SD_INFO_SIZE		= 12;		// サイズ
		/// <summary>
		/// Bytes 0..7 of that buffer, turned into the "Model" string with zero bytes dropped.
		/// </summary>
		private const int	MAP_SD_MAC_SIZE			= 8;		// MACアドレス用サイズ
		/// <summary>
		/// Bytes 8..11, rendered as eight uppercase hex digits for "Serial".
		/// </summary>
		private const int	MAP_SD_SERIAL_SIZE		= 4;		// シリアルNo用サイズ

		// 機器固有情報
		private const int	MAP_MPD_INFO_STARTINDEX	= 16;		// 開始位置
		/// <summary>
		/// GetMPD reads 48 bytes so that uint fields at buffer offsets 0, 16 and 32 all fit; the
		/// last one ends at byte 35.
		/// </summary>
		private const int	MAP_MPD_INFO_SIZE		= 48;		// サイズ
		private const int	MAP_MPD_IND_SIZE		= 4;		// ４バイト区切り

		/// <summary>
		/// 例外発生時付加文字列
		///		NMLOG.WriteLogで設定するが、変数を使用した場合は、処理時間を
		///		必要以上に使用するため、NMLOG.WriteLogに定数で渡すように変更
		/// </summary>
		private	const string	STR_EXCEPTION_STRING	= ":例外発生";
		/// <summary>
		/// ログ出力用クラス名
		/// </summary>
		//*********************************************************
		// 共通定義
		//*********************************************************
		private const string STR_CLASSNAME = "NmNativeIF";



		/// <summary>
		/// 機器フォーマットオフセット(MAP_ID)
		/// </summary>
		private const int	INITMPD_OFFSET		= MPD_OFFSET + 16;	// INITMPD
		/// <summary>
		/// The three ID sectors lie 16, 18 and 20 sectors past MPD_OFFSET; SetMapUpdateID maps
		/// uKind 0, 1 and 2 to them in that order.
		/// </summary>
		private const int	ALLMAPID_OFFSET		= MPD_OFFSET + 18;	// ALLMAPID
		private const int	DIFMAPID_OFFSET		= MPD_OFFSET + 20;	// DIFMAPID


		/// <summary>
		/// シグネチャー
		/// </summary>
		private const string	INITMPD_SIGNATURE		= "INITMPID";
		/// <summary>
		/// Each signature is exactly 8 characters, which is what Create_MapID copies into bytes
		/// 0..7 of the block; a shorter one would make its indexing throw.
		/// </summary>
		private const string	ALLMAPID_SIGNATURE		= "ALLMAPID";
		private const string	DIFMAPID_SIGNATURE		= "DIFMAPID";

		/// <summary>
		/// Length of the block Create_MapID builds and of the buffer SetMapUpdateID allocates,
		/// though only the first 256 bytes are passed to WriteSector.
		/// </summary>
		private const int	SECTOR_SIZE				= 512;
		/// <summary>
		/// The checksum covers bytes 0..31 of the block and is stored at bytes 32..35.
		/// </summary>
		private const int	CALC_ENDPOINT			= 32;


		/// <summary>
		/// Explicit 12-byte layout with three uints at offsets 0, 4 and 8; SetMPD fills it and
		/// passes its address to UpdateMap.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct PSEC_MPD
		{
			[FieldOffset(0)]
			public uint dwType;
			[FieldOffset(4)]
			public uint dwKind;
			[FieldOffset(8)]
			public uint dwUpdate;
		}

		/// <summary>
		/// Explicit 44-byte layout of five 8-byte fields and a final 4-byte field held as inline
		/// fixed buffers, so the whole record is one unmanaged block that can be passed by pointer
		/// to ReadSMD and WriteSMD.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public unsafe struct PSEC_SMD
		{
			[FieldOffset(0)]
			public fixed byte bySearchBase[8];
			[FieldOffset(8)]
			public fixed byte bySearchMake[8];
			[FieldOffset(16)]
			public fixed byte byMapOrg[8];
			[FieldOffset(24)]
			public fixed byte byMapUpdateBase[8];
			[FieldOffset(32)]
			public fixed byte byMapUpdate[8];
			[FieldOffset(40)]
			public fixed byte byCddb[4];
		}

		/// <summary>
		/// ネイティブ関数
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern int ReadSector(
			char cDriveID,
			int iReadDiv,
			int iSectorNo,
			int iStartIndex,
			int iSize,
			byte[] byInfo);

		/// <summary>
		/// Takes the same arguments as ReadSector, with byInfo supplying the bytes to write;
		/// iReadDiv goes through unchanged. Under the default ANSI char set, each cDriveID char in
		/// these imports is marshalled as a single byte.
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern int WriteSector(
			char cDriveID,
			int iReadDiv,
			int iSectorNo,
			int iStartIndex,
			int iSize,
			byte[] byInfo);

		/// <summary>
		/// SetMPD passes the address of a stack local here, which needs no pinning.
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern unsafe uint UpdateMap(
			char cDriveID,
			PSEC_MPD* pMpd);

		/// <summary>
		/// SdTakeOff returns this call's result unchanged.
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern int SdReject(char cDriveID);

		/// <summary>
		/// GetSMD passes a zero-initialised local and copies it to its out parameter after the
		/// call.
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern unsafe uint ReadSMD(
			char cDriveID,
			PSEC_SMD* pSmd,
			uint uKeyNo);

		/// <summary>
		/// SetSMD passes a pointer to its own by-value copy of the record, so anything changed
		/// through it never reaches SetSMD's caller.
		/// </summary>
		[DllImport("nmnative.dll")]
		public static extern unsafe uint WriteSMD(
			char cDriveID,
			PSEC_SMD* pSmd,
			uint uKeyNo);


		/// <summary>
		/// セクタ取得
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public int GetSector(
			char cDriveID,
			int iReadDiv,
			int iSectorNo,
			int iStartIndex,
			int iSize,
			byte[] byInfo)
		{
			// The native code is returned as is; unlike GetMapSDIdInfo or GetMPD, a non-zero
			// result is not turned into an exception here, so callers must check it.
			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector() call.");

				// The sector number is logged as 8 hex digits with a "0x" prefix, the other values
				// in decimal.
				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector() cDriveID:{0}, iReadDiv:{1}, iSectorNo:{2}, iStartIndex:{3}, iSize:{4}", 
					cDriveID.ToString(), 
					iReadDiv.ToString(), 
					"0x" + iSectorNo.ToString("X8"), 
					iStartIndex.ToString(),
					iSize.ToString());

				// byInfo goes straight to native code; its length is not compared with iSize here,
				// so the caller must size it.
				int	iRes	= ReadSector(	cDriveID,
											iReadDiv,
											iSectorNo,
											iStartIndex,
											iSize,
											byInfo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector() [ReadSector-->]RTN:{0}",
					iRes.ToString());

				return	iRes;
			}
			catch( OutOfMemoryException ex ){
				// The specific catches must stay ahead of the general one, since C# rejects a
				// catch already covered by an earlier one.
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch(Exception ex){
				// Any other exception, such as a failure to load nmnative.dll, is rethrown as
				// NMException UNEXPECTED with the caught exception passed along.
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSector()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}
		}


		/// <summary>
		/// セクタ設定
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public int SetSector(
			char cDriveID,
			int iReadDiv,
			int iSectorNo,
			int iStartIndex,
			int iSize,
			byte[] byInfo)
		{
			// No logging and no exception translation here: anything the native call throws
			// reaches the caller as it is, not as NMException.
			int	iRes	= WriteSector(	cDriveID,
										iReadDiv,
										iSectorNo,
										iStartIndex,
										iSize,
										byInfo);

			return	iRes;
		}


		/// <summary>
		/// 機器固有用DRAMERIOIDセクタ情報読み込み
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public int GetKikiInfo(
			char cDriveID,
			byte[] byKikiInfo)
		{
			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo() cDriveID:{0}", 
					cDriveID.ToString()
					);

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo() [ReadSector-->]cDriveID:{0}, iReadDiv:{1}, iSectorNo:{2}, iStartIndex:{3}, iSize:{4}", 
					cDriveID.ToString(), 
					SD_READ_ALL.ToString(), 
					"0x" + APPINFO_OFFSET.ToString("X8"), 
					"0",
					"0");

				// Whole-sector read of APPINFO_OFFSET with start and size 0; byKikiInfo receives
				// the data, so the caller must make it large enough. GetMapSDIdInfo reads only
				// bytes 16..27 of this same sector.
				int	iRes	= ReadSector(	cDriveID,
										SD_READ_ALL,
										APPINFO_OFFSET,
										0,
										0,
										byKikiInfo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo() [ReadSector-->]RTN:{0}", 
					iRes.ToString());

				// The native code is returned unchecked, as in GetSector.
				return	iRes;
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetKikiInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}
		}

		/// <summary>
		/// MAP-SDIDセクタ情報読み込み
		/// </summary>
		/// <returns>収納データ例
		///   MAP-SD情報  キー:"Model"  : モデル情報（文字列）
		///               キー:"Serial" : シリアルNo（16進文字列）
		/// </returns>
		public Hashtable GetMapSDIdInfo(char cDriveID)
		{
			// Filled only when the read succeeds; on any failure the method throws instead of
			// returning it.
			Hashtable htItems= new Hashtable();
			byte[] byInfo = new byte[MAP_SD_INFO_SIZE];
			// Set just before this method raises its own NMException, so the NMException catch can
			// add the return code to its log line; it stays empty otherwise.
			string	strErrLog	= "";

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo() cDriveID:{0}", 
					cDriveID.ToString()
					);

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo() [ReadSector-->]cDriveID:{0}, iReadDiv:{1}, iSectorNo:{2}, iStartIndex:{3}, iSize:{4}", 
					cDriveID.ToString(), 
					SD_READ_PART.ToString(), 
					"0x" + APPINFO_OFFSET.ToString("X8"), 
					MAP_SD_INFO_STARTINDEX.ToString(),
					MAP_SD_INFO_SIZE.ToString());

				int	iRes	= ReadSector(	cDriveID,
										SD_READ_PART,
										APPINFO_OFFSET,
										MAP_SD_INFO_STARTINDEX,
										MAP_SD_INFO_SIZE,
										byInfo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo() [ReadSector-->]RTN:{0}", 
					iRes.ToString());

				// Only a 0 result fills the table; any other code is treated as a failure.
				if(	iRes == 0 ){

					StringBuilder strbModel		= new StringBuilder();
					int	i;
					// Zero bytes are skipped rather than ending the string, so the remaining bytes
					// are joined: 'A',0,'B',0 gives "AB". Each byte becomes the char with the same
					// code.
					for( i = 0 ; i < MAP_SD_MAC_SIZE ; i++ ){
						if ( byInfo[i] != 0 ){
							strbModel.Append( (char)(byInfo[i]));
						}
					}

					htItems["Model"] = strbModel.ToString();

					StringBuilder strbSerial		= new StringBuilder();
					// Each of bytes 8..11 becomes two uppercase hex digits, so 0x01,0x2A,0x00,0xFF
					// gives "012A00FF"; zero bytes are kept here.
					for( i = MAP_SD_MAC_SIZE ; i <MAP_SD_INFO_SIZE ; i++ ){
						strbSerial.Append( byInfo[i].ToString("X2") );
					}

					htItems["Serial"] = strbSerial.ToString();

				}else{
					// The NMException raised here carries no inner exception; the return code
					// reaches the log only through strErrLog.
					strErrLog	= ":ReadSector() Error, rc:" + iRes.ToString();
					throw new NMException( NMException.ERRKIND.UNEXPECTED );
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch( NMException ex ){
				// Placed before the general catch so the NMException raised above is logged with
				// strErrLog and rethrown as is, instead of being wrapped again as a new
				// UNEXPECTED.
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo()" + strErrLog, ex);
				throw ex;
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMapSDIdInfo()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}
			// Reached only when iRes was 0, so the table then holds both "Model" and "Serial".
			return htItems;
		}


		/// <summary>
		///  ＭＡＰＳＤ確認処理.
		/// </summary>
		/// <returns>
		/// true：ＭＡＰＳＤ対象、
		/// false：ＭＡＰＳＤ対象外</returns>
		public bool CheckMapSD(char cDriveID)
		{
			// Starts true and is cleared on a failed read or a mismatch.
			bool blReturn = true;

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD() cDriveID:{0}", 
					cDriveID.ToString()
					);

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD() [ReadSector-->]cDriveID:{0}, iReadDiv:{1}, iSectorNo:{2}, iStartIndex:{3}, iSize:{4}", 
					cDriveID.ToString(), 
					SD_READ_PART.ToString(), 
					"0x" + MAP_SD_CHECK_OFFSET.ToString("X8"), 
					MAP_SD_CHECK_STARTINDEX.ToString(),
					MAP_SD_CHECK_SIZE.ToString());

				// Reads 11 bytes from the start of sector 2, separate from the DRAMERIOID sector
				// read by GetMapSDIdInfo.
				byte[] byInfo = new byte[MAP_SD_CHECK_SIZE];

				int	iRes	= ReadSector(	cDriveID,
										SD_READ_PART,
										MAP_SD_CHECK_OFFSET,
										MAP_SD_CHECK_STARTINDEX,
										MAP_SD_CHECK_SIZE,
										byInfo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD() [ReadSector-->]RTN:{0}", 
					iRes.ToString());

				// A non-zero read code yields false rather than an exception; thrown exceptions
				// still leave as NMException.
				if(	iRes == 0 ){

					StringBuilder strbModel		= new StringBuilder();
					// As in GetMapSDIdInfo, zero bytes are dropped; a field of all zeros gives an
					// empty string and so false.
					for( int i = 0 ; i < MAP_SD_CHECK_SIZE ; i++ ){
						if (byInfo[i] != 0 ){
							strbModel.Append( (char)(byInfo[i]));
						}
					}
					String	strSdCheck = strbModel.ToString();

					// CompareTo is a culture-sensitive comparison; any non-zero result, including
					// one for shorter text, gives false.
					if ( MAP_SD_CHECK_STRING.CompareTo( strSdCheck ) != 0 ){
						blReturn = false;
					}
				}else{
					blReturn = false;
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":CheckMapSD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}
			return blReturn;
		}

		/// <summary>
		/// ＭＡＰ固有識別子書き込み処理
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public unsafe uint SetMPD(char cDriveID, Hashtable htMpdhash)
		{
			String strErrLog	= "";
			uint uiRes			= 0;

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD() call.");

				// Each value is unboxed straight to uint, so the table must hold boxed uint values
				// under "Kind", "Type" and "Update". A missing key or a boxed int throws, and the
				// general catch reports it as UNEXPECTED. GetMPD returns a table in exactly this
				// form.
				uint uiKind		= (uint)htMpdhash["Kind"];
				uint uiType		= (uint)htMpdhash["Type"];
				uint uiUpdate	= (uint)htMpdhash["Update"];

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD() dwKind:{0}, dwType:{1}, dwUpdate:{2}",
					uiKind.ToString(),
					uiType.ToString(),
					uiUpdate.ToString()
					);

				// The struct places Type, Kind and Update at offsets 0, 4 and 8, whatever order
				// they are assigned in.
				PSEC_MPD	stMpd	= new PSEC_MPD();
				stMpd.dwKind		= uiKind;
				stMpd.dwType		= uiType;
				stMpd.dwUpdate		= uiUpdate;

				// stMpd is a local on the stack, so taking its address with & needs no fixed
				// statement.
				uiRes	= UpdateMap(	cDriveID,
										&stMpd);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD() [UpdateMap-->]RTN:{0}", 
					uiRes.ToString()
				);

				// Any non-zero result becomes an exception, so a normal return always yields 0.
				if ( uiRes != 0 ){
					strErrLog	= "UpdateMap() Error. rc:" + uiRes.ToString();
					throw new NMException( NMException.ERRKIND.UNEXPECTED );
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch( NMException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD()" + strErrLog, ex);
				throw ex;
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}

			return uiRes;
		}

		/// <summary>
		/// ＭＡＰ固有識別子読み込み処理
		/// </summary>
		/// <returns>収納データ例
		///   ハッシュ情報  "Type"     : オフセット0
		///                 "Kind"     : オフセット16
		///                 "Update"   : オフセット32
		/// </returns>
		public Hashtable GetMPD(char cDriveID)
		{
			byte[]	byInfo	= new byte[MAP_MPD_INFO_SIZE];
			Hashtable htItems	= new Hashtable();

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD() cDriveID:{0}", 
					cDriveID.ToString()
					);

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD() [ReadSector-->]cDriveID:{0}, iReadDiv:{1}, iSectorNo:{2}, iStartIndex:{3}, iSize:{4}", 
					cDriveID.ToString(), 
					SD_READ_PART.ToString(), 
					"0x" + MPD_OFFSET.ToString("X8"), 
					MAP_MPD_INFO_STARTINDEX.ToString(),
					MAP_MPD_INFO_SIZE.ToString()
				);

				int	iRes	= ReadSector(	cDriveID,
										SD_READ_PART,
										MPD_OFFSET,
										MAP_MPD_INFO_STARTINDEX,
										MAP_MPD_INFO_SIZE,
										byInfo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD() [ReadSector-->]RTN:{0}", 
					iRes.ToString()
				);

				if ( iRes == 0 ){

					// The fields sit 16 bytes apart in the buffer (offsets 0, 4*4 and 8*4).
					// BitConverter reads each one in the machine's byte order, so on little-endian
					// hardware bytes 01 00 00 00 give 1.
					UInt32	uiType	= BitConverter.ToUInt32( byInfo , 0 );
					UInt32	uiKind	= BitConverter.ToUInt32( byInfo , 4*4 );
					UInt32	uiUpdate	= BitConverter.ToUInt32( byInfo , 8*4 );

					// Values are stored boxed as UInt32, the type SetMPD unboxes, so this table
					// can be passed to SetMPD unchanged.
					htItems["Type"]		= uiType;
					htItems["Kind"]		= uiKind;
					htItems["Update"]	= uiUpdate;
				}else{
					// The plain Exception thrown here is caught by the general catch below and
					// reaches the caller as NMException UNEXPECTED.
					throw new Exception( "Read Sector Error" );
				}

			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetMPD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}

			// Reached only after a 0 read, with all three keys set.
			return	htItems;
		}

		/// <summary>
		/// SD取り外し処理
		/// </summary>
		/// <returns>
		/// 0：SD取り外し成功、
		/// -1：SD取り外し失敗</returns>
		public int SdTakeOff( char cDriveID )
		{
			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff() cDriveID:{0}", 
					cDriveID.ToString()
					);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff() [SdReject-->]cDriveID:{0}", 
					cDriveID.ToString()
					);

				// The native code is returned as is; a failure code is not turned into an
				// exception.
				int	iRes	= SdReject(cDriveID);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff() [SdReject-->]RTN:{0}", 
					iRes.ToString());

				return	iRes;
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SdTakeOff()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}
		}

		/// <summary>
		/// 郵便番号識別キー読み込み
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public unsafe uint GetSMD(char cDriveID, out PSEC_SMD stSmd, uint uKeyNo)
		{
			String strErrLog	= "";
			uint uiRes			= 0;

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD() cDriveID:{0}, uKeyNo:{1}", 
					cDriveID.ToString(), 
					uKeyNo.ToString()
					);

				// new on a struct zero-fills all of its fixed buffers before the native call.
				PSEC_SMD	stSmdCal	= new PSEC_SMD();

				uiRes	= ReadSMD(	cDriveID,
									&stSmdCal,
									uKeyNo);

				// Copied to the out parameter before the result is checked; C# requires stSmd to
				// be set on every normal return, and the only normal return follows this line.
				stSmd	= stSmdCal;

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD() [ReadSMD-->]RTN:{0}", 
					uiRes.ToString()
				);

				// A non-zero code is logged and raised as NMException, which the catch below logs
				// and rethrows; a normal return therefore always yields 0.
				if ( uiRes != 0 ){
					strErrLog	= "UpdateMap() Error. rc:" + uiRes.ToString();
					NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD()" + strErrLog);
					throw new NMException( NMException.ERRKIND.UNEXPECTED );
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch( NMException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD()" + strErrLog, ex);
				throw ex;
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":GetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}

			return uiRes;
		}

		/// <summary>
		/// 郵便番号識別キー書き込み
		/// </summary>
		/// <returns>
		/// 0：正常終了、
		/// 0以外：異常終了（詳細はデリゲータ仕様書参照）</returns>
		public unsafe uint SetSMD(char cDriveID, PSEC_SMD stSmd, uint uKeyNo)
		{
			String strErrLog	= "";
			uint uiRes			= 0;

			try{

				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD() cDriveID:{0}, uKeyNo:{1}", 
					cDriveID.ToString(), 
					uKeyNo.ToString()
					);

				// &stSmd is the address of the by-value parameter, a copy local to this method, so
				// no pinning is needed and the caller's struct is untouched.
				uiRes	= WriteSMD(	cDriveID,
									&stSmd,
									uKeyNo);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD() [WriteSMD-->]RTN:{0}", 
					uiRes.ToString()
				);

				// As in GetSMD, any non-zero code becomes NMException UNEXPECTED, so the returned
				// value is 0 whenever the method returns.
				if ( uiRes != 0 ){
					strErrLog	= "UpdateSMD() Error. rc:" + uiRes.ToString();
					NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD()" + strErrLog);
					throw new NMException( NMException.ERRKIND.UNEXPECTED );
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch( NMException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD()" + strErrLog, ex);
				throw ex;
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetSMD()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}

			return uiRes;
		}

		/// <summary>
		/// 配布ＩＤ更新書き込み
		/// </summary>
		public uint SetMapUpdateID( UInt32 uKind , char cDriveID, String strMapID )
		{
			String	strErrLog	= "";
			// Kept as int because WriteSector returns int; it is cast to uint only on return,
			// where it is always 0.
			int	iRes		= 0;

			try{
				NMLOG.WriteLog(NMLOG.LOGTYPE._NOLOG, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID() call.");

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID() uKind:{0}, cDriveID:{1}, strMapID:{2}", 
					uKind.ToString(), 
					cDriveID.ToString(),
					strMapID
					);

				int	iWriteOffset	= 0;
				string	strSignature	= string.Empty;

				// uKind 0, 1 and 2 pick INITMPD, ALLMAPID and DIFMAPID; no case matches other
				// values, so iWriteOffset stays 0 and strSignature stays empty.
				switch ( uKind ){
					case 0 :
						iWriteOffset	= INITMPD_OFFSET;
						strSignature	= INITMPD_SIGNATURE;
						break;

					case 1 :
						iWriteOffset	= ALLMAPID_OFFSET;
						strSignature	= ALLMAPID_SIGNATURE;
						break;

					case 2 :
						iWriteOffset	= DIFMAPID_OFFSET;
						strSignature	= DIFMAPID_SIGNATURE;
						break;
				}

				// ソフトウェア書込
				byte[] byOutBuff = new byte[SECTOR_SIZE];
				// Create_MapID fills all 512 bytes of byOutBuff. It throws if strMapID is
				// non-empty but shorter than 16 characters, and the general catch turns that into
				// UNEXPECTED.
				Create_MapID( strSignature , strMapID , byOutBuff );

				// Mode 0 has the same value as SD_READ_ALL. Start 0 with size 256 sends the first
				// half of the 512-byte buffer, which holds the signature, ID and checksum in bytes
				// 0..35.
				iRes	= WriteSector(	cDriveID,
										0,
										iWriteOffset,
										0,
										256,		// 256byteを指定ＭＡＰ書込みの単位
										byOutBuff);

				NMLOG.WriteLog(NMLOG.LOGTYPE._LOW, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID() [WriteSector-->]RTN:{0}", 
					iRes.ToString()
				);

				if ( iRes != 0 ){
					strErrLog	= "UpdateMapID() Error. rc:" + iRes.ToString();
					NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID()" + strErrLog);
					throw new NMException( NMException.ERRKIND.UNEXPECTED );
				}
			}
			catch( OutOfMemoryException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_MEMORY
					, ex );
			}
			catch(System.IO.IOException ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.NO_IO
					, ex );
			}
			catch( NMException ex ){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID()" + strErrLog, ex);
				throw ex;
			}
			catch(Exception ex){
				NMLOG.WriteLog(NMLOG.LOGTYPE._ERROR, NMLOG.FUNCTYPE.NM_IF, 
					STR_CLASSNAME + ":SetMapUpdateID()" + STR_EXCEPTION_STRING, ex);

				throw new NMException( NMException.ERRKIND.UNEXPECTED
					, ex );
			}

			return (uint)iRes;
		}

		/// <summary>
		/// 配布ＩＤ更新書き込み
		/// </summary>
		private void Create_MapID( string strSignature , string strMapID, byte[] byOutBuff )
		{
			// Both working buffers start zeroed, so bytes not written below (8..15, and everything
			// after the checksum) go out as zeros.
			byte[]	byCreate	= new byte[SECTOR_SIZE];
			byte[]	byExecute	= new byte[SECTOR_SIZE];
			// Unicode here is UTF-16 little-endian: two bytes per character with the low byte
			// first, so byKind[i*2] is the low byte of character i.
			byte[]	byKind		= Encoding.Unicode.GetBytes(strSignature);

			//--------------------------------------------
			// 配布IDの作成
			//--------------------------------------------
			if ( strMapID.Equals(string.Empty) ){

				// INITMPIDの場合
				for( int i = 0 ; i < 8 ; i++ ){
					// Copies the low byte of each of the 8 signature characters into bytes 0..7;
					// for ASCII text that is the character code itself. The signature needs at
					// least 8 characters or indexing byKind throws.
					byCreate[i]	= byKind[i * 2];
				}
			}else{
				// ALLMAPID,DIFMAPIDの場合
				byte[]	byMapID		= Encoding.Unicode.GetBytes(strMapID);

				// With a map ID present, the same 8-byte signature goes first and the ID follows
				// at byte 16.
				for( int i = 0 ; i < 8 ; i++ ){
					byCreate[i]	= byKind[i * 2];
				}
				// Takes the low byte of the first 16 ID characters into bytes 16..31; characters
				// past 16 are ignored, and fewer than 16 throws IndexOutOfRangeException.
				for( int i = 0 ; i < 16 ; i++ ){
					byCreate[ 16 + i]	= byMapID[i * 2];
				}
			}

			//--------------------------------------------
			// CheckSumの作成
			//--------------------------------------------
			UInt32	uiSum		= 0;
			UInt32	updWork		= 0;

			// Sums bytes 0..31 as eight little-endian 32-bit words while copying them to
			// byExecute; for example bytes 01 02 03 04 form 0x04030201.
			for( int i = 0 ; i < CALC_ENDPOINT ; i += 4 ){
				byExecute[i + 0]	= byCreate[i + 0];
				byExecute[i + 1]	= byCreate[i + 1];
				byExecute[i + 2]	= byCreate[i + 2];
				byExecute[i + 3]	= byCreate[i + 3];

				updWork				= byCreate[i + 0];
				updWork				+= (UInt32)byCreate[i + 1] << 8;
				updWork				+= (UInt32)byCreate[i + 2] << 16;
				updWork				+= (UInt32)byCreate[i + 3] << 24;

				// In the default unchecked context the uint sum wraps modulo 2^32, so 0x80000000 +
				// 0x80000000 gives 0.
				uiSum += updWork;
			}

			// The sum is stored little-endian right after the summed range, at bytes 32..35.
			byExecute[CALC_ENDPOINT + 0]	= (byte)  (uiSum & 0xFF);
			byExecute[CALC_ENDPOINT + 1]	= (byte) ((uiSum & 0xFF00) >> 8);
			byExecute[CALC_ENDPOINT + 2]	= (byte) ((uiSum & 0xFF0000) >> 16);
			byExecute[CALC_ENDPOINT + 3]	= (byte) ((uiSum & 0xFF000000) >> 24);

			// byOutBuff must hold at least SECTOR_SIZE bytes; the caller's array is overwritten in
			// place rather than replaced.
			for( int i = 0 ; i < SECTOR_SIZE ; i++ ){
				byOutBuff[i]	= byExecute[i];
			}
		}

	}
}
