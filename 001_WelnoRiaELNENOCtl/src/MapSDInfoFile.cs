/*
 * Keeps an XML map SD information file at FilePath in step with this object's fields. Callers set
 * the properties and then create, update or read the whole file, or change one part of it in
 * place. CreateMapSDFile writes an empty template through CreateFileModel and fills it through
 * UpdateMapSDInfo in CREATE mode. UpdateMapSDFile runs the same filler in UPDATE mode, which may
 * rebuild the file and otherwise keeps the file's own nickname, end status, download info and save
 * info. No XmlDocument outlives a call: each public method loads the file again, needs it to
 * exist, and, except ReadDLInfo, logs any failure and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Collections;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl{
    public class MapSDInfoFile
    {

        #region enum
        /// <summary>
        /// Chooses what UpdateMapSDInfo writes. CREATE fills every part of a fresh template,
        /// including nickname, end status, download info and save info. UPDATE first checks whether
        /// the file must be rebuilt and, if not, rewrites only the pid, idcode, device, version,
        /// map, free space, software name and map update parts.
        /// </summary>
        private enum UpdateType : uint{
            CREATE = 1,
            UPDATE = 2
        }
        #endregion

        #region member
        /// <summary>
        /// Starts every error log line, so each entry names this class and the method, for example
        /// "MapSDInfoFile:ReadMapSDFile()".
        /// </summary>
        private const string STR_CLASSNAME = "MapSDInfoFile";
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        /// Used only in the XmlException handlers, whose log line also carries the file path and
        /// the line and column the parser reported.
        /// </summary>
        private const string STR_EXCEPTION_STRING_XML = ":例外発生（地図SD情報ファイル）";

        /// <summary>
        /// This is the file format version written to the root elnenoVersion attribute. A file holding
        /// any other value is rebuilt on UPDATE.
        /// </summary>
        private const string ELNENO_VERSION = "1.42";
        /// <summary>
        /// Written as the pid attribute of MAPSD on both CREATE and UPDATE, as is _idCode as
        /// idcode.
        /// </summary>
        private string _pid = string.Empty;
        /// <summary>
        /// The nickName attribute is written only on CREATE, so every rebuild first reads it from
        /// the old file into this field. UpdateNickName changes the file directly and leaves this
        /// field as it was.
        /// </summary>
        private string _nickName = string.Empty;
        private string _idCode = string.Empty;
        private string _modelNo = string.Empty;
        private string _serialNo = string.Empty;
        private string _pkgVersion = string.Empty;
        /// <summary>
        /// Installed module list, written as MODULE children of NAVIINFO/VERSION/PROGRAM. It starts
        /// null, and CREATE and UPDATE loop over it without a null check, so it must be set before
        /// either runs.
        /// </summary>
        private List<NmProgramVersion> _programVersion;
        /// <summary>
        /// The three map number tables are read only under the keys "VERSION" and "SUM". The
        /// "VERSION" entry of _initMapId also decides whether UPDATE rebuilds the file.
        /// </summary>
        private Hashtable _initMapId = new Hashtable();
        private Hashtable _allMapId = new Hashtable();
        private Hashtable _difMapId = new Hashtable();
        private string _packageName = string.Empty;
        /// <summary>
        /// Exposed as DownloadDataSize and stored, together with _packageName, in the size and name
        /// attributes of RESUMEDOWNLOAD/PKGINFO.
        /// </summary>
        private string _dataSize = string.Empty;
        private string _mapSDFreeSpace = string.Empty;
        /// <summary>
        /// Text of ENDSTATUS. It is written to the file only on CREATE, and UpdateEndStatus edits
        /// the file without changing this field.
        /// </summary>
        private string _endStatus = string.Empty;
        private string _filePath = string.Empty;
        private string _initMapVersion = string.Empty;
        private string _baseMapVersion = string.Empty;
        private string _diffMapVersion = string.Empty;
        private string _softwareName = string.Empty;
        /// <summary>
        /// Keyed by the names of the MAPUPDINFO child elements, such as "ACTIVATEDATE"; each key's
        /// string value becomes that element's text.
        /// </summary>
        private Hashtable _mapUpdInfo = new Hashtable();
        /// <summary>
        /// This is the version assumed for a file read without a elnenoVersion attribute.
        /// </summary>
        private string _elnenoVersion = "1.0";
        private string _pkgVersionDL = string.Empty;
        /// <summary>
        /// Program info kept under DLINFO, apart from the installed _programVersion. It reaches the
        /// file only through CREATE; UpdateDLInfo writes its own arguments instead.
        /// </summary>
        private List<NmProgramVersion> _programVersionDL;
        /// <summary>
        /// Set by UpdateMapSDInfo in UPDATE mode. It is true only after a rebuild caused by a
        /// differing initial map version, and false after any other UPDATE, including a rebuild for
        /// a different format version.
        /// </summary>
        private bool _restoreSalesMapSD;
        /// <summary>
        /// These three mirror the MAP, PROGRAM and ERROR entries of SAVEINFO. They reach the file
        /// only on CREATE; UpdateSaveInfo maintains the file copy on its own.
        /// </summary>
        private string _saveMapVersion = string.Empty;
        private string _saveProgramVersion = string.Empty;
        private string _saveCount = string.Empty;
        #endregion

        #region property定義
        
        public string Pid {
            get { return _pid; }
            set { _pid = value; }
        }

        public string NickName{
            get { return _nickName; }
            set { _nickName = value; }
        }

        public string IdCode{
            get { return _idCode; }
            set { _idCode = value; }
        }

        public string ModelNo{
            get { return _modelNo; }
            set { _modelNo = value; }
        }

        public string SerialNo{
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        public string PkgVersion{
            get { return _pkgVersion; }
            set { _pkgVersion = value; }
        }

        public List<NmProgramVersion> ProgramVersion{
            get { return _programVersion; }
            set { _programVersion = value; }
        }

        /// <summary>
        /// The setter keeps the caller's Hashtable instance, so entries the caller changes later
        /// are what the next CREATE or UPDATE writes.
        /// </summary>
        public Hashtable InitMapId{
            get { return _initMapId; }
            set { _initMapId = value; }
        }

        public Hashtable AllMapId{
            get { return _allMapId; }
            set { _allMapId = value; }
        }

        public Hashtable DifMapId{
            get { return _difMapId; }
            set { _difMapId = value; }
        }

        public string PackageName{
            get { return _packageName; }
            set { _packageName = value; }
        }

        /// <summary>
        /// Backed by _dataSize, which is the size attribute of RESUMEDOWNLOAD/PKGINFO.
        /// </summary>
        public string DownloadDataSize{
            get { return _dataSize; }
            set { _dataSize = value; }
        }

        public string MapSDFreeSpace{
            get { return _mapSDFreeSpace; }
            set { _mapSDFreeSpace = value; }
        }

        public string EndStatus{
            get { return _endStatus; }
            set { _endStatus = value; }
        }

        /// <summary>
        /// Must be set before any other call, because every method loads or saves the file at this
        /// path.
        /// </summary>
        public string FilePath{
            get { return _filePath; }
            set { _filePath = value; }
        }

        public string InitMapVersion{
            get { return _initMapVersion; }
            set { _initMapVersion = value; }
        }

        public string BaseMapVersion{
            get { return _baseMapVersion; }
            set { _baseMapVersion = value; }
        }

        public string DiffMapVersion{
            get { return _diffMapVersion; }
            set { _diffMapVersion = value; }
        }

        public string SoftwareName{
            get { return _softwareName; }
            set { _softwareName = value; }
        }

        public Hashtable MapUpdInfo{
            get { return _mapUpdInfo; }
            set { _mapUpdInfo = value; }
        }

        /// <summary>
        /// Has no setter; only ReadMapSDFile changes it. It reports the format version of the file
        /// last read, so if it differs from ELNENO_VERSION the next UpdateMapSDFile rebuilds the
        /// file.
        /// </summary>
        public string ElnenoVersion
        {
            get { return _elnenoVersion; }
        }

        public string PkgVersionDL{
            get { return _pkgVersionDL; }
            set { _pkgVersionDL = value; }
        }

        public List<NmProgramVersion> ProgramVersionDL{
            get { return _programVersionDL; }
            set { _programVersionDL = value; }
        }

        /// <summary>
        /// Result of the last UpdateMapSDFile. Callers read it afterwards to learn whether the file
        /// was recreated because its initial map version differed.
        /// </summary>
        public bool IsRestoreSalesMapSD{
            get { return _restoreSalesMapSD; }
        }

        public string SaveMapVersion{
            get { return _saveMapVersion; }
            set { _saveMapVersion = value; }
        }

        public string SaveProgramVersion{
            get { return _saveProgramVersion; }
            set { _saveProgramVersion = value; }
        }

        public string SaveCount{
            get { return _saveCount; }
            set { _saveCount = value; }
        }

        #endregion

        #region constructor
        public MapSDInfoFile()
        {
        }
        #endregion

        #region method
        /// <summary>
        /// Writes a new file at FilePath from the template and fills it from the current fields,
        /// nickname, end status, download info and save info included. The template save replaces
        /// any file already there.
        /// </summary>
        public void CreateMapSDFile()
        {
            
            try
            {
                // The template must be on disk before the CREATE fill, because UpdateMapSDInfo
                // loads the file and throws if it is missing.
                CreateFileModel();
                UpdateMapSDInfo(UpdateType.CREATE);
            }
            catch (XmlException e)
            {
                // Logs the path and the parser's line and column, then rethrows, so callers still
                // receive the exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":CreateMapSDFile()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":CreateMapSDFile()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// Refreshes an existing file from the fields, or rebuilds it completely;
        /// IsRestoreSalesMapSD tells which kind of rebuild took place. Throws when the file does
        /// not exist.
        /// </summary>
        public void UpdateMapSDFile()
        {
            
            try
            {
                UpdateMapSDInfo(UpdateType.UPDATE);
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateMapSDFile()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateMapSDFile()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// Loads every field from the file. It throws when the file is missing or when an element
        /// or attribute that the template always contains is absent.
        /// </summary>
        public void ReadMapSDFile()
        {
            
            try
            {
                ReadMapSDInfo();
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":ReadMapSDFile()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":ReadMapSDFile()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// ニックネームの更新
        /// </summary>
        /// <param name="strNickName"></param>
        public void UpdateNickName(string strNickName)
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateNickName() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "入力情報：[ニックネーム:{0}]",strNickName);

                // Only the nickName attribute changes; all other content comes unchanged from the
                // file on disk.
                if (File.Exists(_filePath))
                {
                    // If MAPSD or its nickName attribute is missing, the access below throws
                    // NullReferenceException, which the general catch logs and rethrows.
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps Load from fetching any external DTD or entity that the
                    // file might reference.
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xｐａｔｈで、地図ＳＤ情報ノードを取得
                    XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD");

                    // 地図SD情報のnickNameを更新する
                    node.Attributes["nickName"].Value = strNickName;

                    // ファイルを保存する
                    doc.Save(_filePath);
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    // A missing file is raised as a plain Exception, which the general catch below
                    // logs a second time before rethrowing it.
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateNickName()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateNickName()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// 終了ステータスの更新
        /// </summary>
        /// <param name="strEndStatus"></param>
        public void UpdateEndStatus(string strEndStatus)
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateEndStatus() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "入力情報：[終了ステータス:{0}]", strEndStatus);

                // Replacing InnerText replaces the whole content of ENDSTATUS. The _endStatus
                // field is not changed.
                if (File.Exists(_filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xｐａｔｈで、終了ステータスを取得
                    XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD/ENDSTATUS");

                    // 終了ステータスをセットする
                    node.InnerText = strEndStatus;

                    // ファイルを保存する
                    doc.Save(_filePath);
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateEndStatus()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateEndStatus()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// Replaces the download package version and module list in the file with the arguments. If
        /// DLINFO/VERSION/PROGRAM is absent, nothing is changed or saved and no error is raised.
        /// The _pkgVersionDL and _programVersionDL fields are not updated here.
        /// </summary>
        public void UpdateDLInfo(string strPkgVersionDL, List<NmProgramVersion> listProgramVersionDL)
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDLInfo() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "入力情報：[PGバージョン:{0}]",strPkgVersionDL);

                if (File.Exists(_filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xｐａｔｈで、DLINFO/VERSION/PROGRAMを取得
                    XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM");
                    if (node != null)
                    {
                        // プログラム版数の更新
                        node.Attributes["pkgversion"].Value = strPkgVersionDL;

                        // 既存の値を削除
                        XmlNodeList nodelist = doc.SelectNodes("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM/MODULE");
                        // Every existing MODULE is removed first, so the list below replaces the
                        // old one instead of extending it. An empty list leaves PROGRAM with no
                        // MODULE children. A null list throws in the loop below before Save, so
                        // the file keeps its old content.
                        foreach (XmlNode tmpnode in nodelist)
                        {
                            node.RemoveChild(tmpnode);
                        }

                        // モジュールと版数を取り出す
                        foreach (NmProgramVersion item in listProgramVersionDL)
                        {
                            // MODULE要素を作成　属性を追加
                            XmlNode moduleNode = doc.CreateNode(XmlNodeType.Element, "MODULE", "");
                            //name属性
                            XmlAttribute attNodeName = doc.CreateAttribute("name");
                            // The name attribute takes NmProgramVersion.Id and the version
                            // attribute takes Version. ReadDLInfo reads them back in that order
                            // into new NmProgramVersion(name, version).
                            attNodeName.Value = item.Id;
                            moduleNode.Attributes.Append(attNodeName);
                            //version属性
                            attNodeName = doc.CreateAttribute("version");
                            attNodeName.Value = item.Version;
                            moduleNode.Attributes.Append(attNodeName);

                            // 要素を追加
                            node.AppendChild(moduleNode);
                        }
                        // ファイルを保存する
                        doc.Save(_filePath);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDLInfo()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDLInfo()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// Refreshes only _pkgVersionDL and _programVersionDL from the file. This method has no
        /// try/catch, so exceptions reach the caller without being logged here. A missing
        /// DLINFO/VERSION/PROGRAM leaves both fields unchanged.
        /// </summary>
        public void ReadDLInfo()
        {
            if (File.Exists(_filePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // xmlファイルを指定する
                doc.Load(_filePath);

                // Xｐａｔｈで、ＤＬ用情報ノードを取得
                XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM");
                if (node != null)
                {
                    // プログラム版数の取得
                    XmlAttribute att1 = node.Attributes["pkgversion"];
                    _pkgVersionDL = att1.Value;

                    XmlNodeList nodelist = doc.SelectNodes("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM/MODULE");

                    // 作成していない場合はインスタンス作成
                    if (_programVersionDL == null)
                    {
                        _programVersionDL = new List<NmProgramVersion>();
                    }
                    else
                    {
                        // The existing list is cleared and reused rather than replaced, so
                        // repeated reads don't duplicate entries, and callers holding the instance
                        // see the new content.
                        _programVersionDL.Clear();
                    }

                    // モジュールと版数を取り出す
                    if (nodelist != null)
                    {
                        foreach (XmlNode tmp in nodelist)
                        {
                            // A MODULE without a name or version attribute makes att2 or att3
                            // null, and the Value access throws.
                            XmlAttribute att2 = tmp.Attributes["name"];
                            string tmpName = att2.Value;
                            XmlAttribute att3 = tmp.Attributes["version"];
                            string tmpVer = att3.Value;
                            _programVersionDL.Add(new NmProgramVersion(tmpName, tmpVer));
                        }
                    }
                }
            }
            else
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                throw new Exception("地図SD情報ファイルが見当たりません。");
            }
        }

        /// <summary>
        /// Counts repeated calls with the same map and program version pair and returns the count.
        /// Both arguments empty resets MAP, PROGRAM and the ERROR count to empty and returns 0.
        /// Otherwise a new pair gives 1 and a matching pair gives the stored count plus 1. With A
        /// and B stored at count 2, a call with A and B returns and stores 3; a later call with A
        /// and C returns 1 and stores A, C and 1.
        /// </summary>
        public int UpdateSaveInfo(string strMapver, string strProgramver)
        {
            int num = 0;
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateSaveInfo() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "入力情報：[地図バージョン:{0} プログラムバージョン:{1}]", strMapver, strProgramver);

                if (File.Exists(_filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xｐａｔｈで、Ｃ３切替情報ノードを取得
                    XmlNode nodeMap;
                    XmlNode nodeProgram;
                    XmlNode nodeCount;


                    //更新情報がクリアされていたら
                    if (strMapver == string.Empty && strProgramver == string.Empty)
                    {
                        nodeMap = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                        nodeMap.Attributes["version"].Value = strMapver;

                        nodeProgram = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                        nodeProgram.Attributes["version"].Value = strProgramver;

                        nodeCount = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                        nodeCount.Attributes["count"].Value = string.Empty;
                    }
                    else
                    {
                        nodeMap = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                        // These are local variables: the same-named fields keep their values, and
                        // this method never changes them.
                        string _saveMapVersion = nodeMap.Attributes["version"].Value;

                        nodeProgram = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                        string _saveProgramVersion = nodeProgram.Attributes["version"].Value;

                        nodeCount = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                        string _saveCount = nodeCount.Attributes["count"].Value;

                        NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "取得情報：[地図バージョン:{0} プログラムバージョン:{1} 回数:{2}]", _saveMapVersion, _saveProgramVersion, _saveCount);


                        // Default for a pair that differs from the stored one, including the first
                        // call after a template or a reset, when the stored versions are empty.
                        num = 1;

                        if (_saveMapVersion == strMapver &&
                            _saveProgramVersion == strProgramver)
                        {
                            // The stored count was written as num by an earlier call with the same
                            // pair. int.Parse throws FormatException on text that is not a number;
                            // the general catch logs and rethrows it, and the file is then left
                            // unsaved.
                            num = int.Parse(_saveCount) + 1;
                        }

                        // 地図バージョンの値を更新
                        nodeMap = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                        nodeMap.Attributes["version"].Value = strMapver;

                        // プログラムバージョンの値を更新
                        nodeProgram = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                        nodeProgram.Attributes["version"].Value = strProgramver;

                        // カウントの値を更新
                        nodeCount = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                        nodeCount.Attributes["count"].Value = num.ToString();

                    }
                    NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "出力情報：[カウント:{0}]", num.ToString());

                    // ファイルを保存する
                    doc.Save(_filePath);
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
                // Reached only after a successful Save; on the reset path num is still 0.
                return num;
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateSaveInfo()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateSaveInfo()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// ダウンロード中情報の更新
        /// </summary>
        public void UpdateDownloadInfo(){
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDownloadInfo() call.");
                
                if (File.Exists(_filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xpathで、再開用ダウンロードノードを取得
                    XmlNode nodeResume = doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD");
                    XmlNode node;
                    //再開用ダウンロードノードが無かったら
                    if (nodeResume == null)
                    {
                        // 再開用ダウンロード要素を作成
                        node = doc.CreateNode(XmlNodeType.Element, "RESUMEDOWNLOAD", "");

                        //データを書き込む
                        doc.SelectSingleNode("/ELNENO/MAPSD").AppendChild(node);
                    }

                    // Xpathで、パッケージノードを取得
                    XmlNode nodePkg = doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD/PKGINFO");
                    //パッケージノードが無かったら
                    if (nodePkg == null)
                    {
                        // パッケージ要素を作成
                        XmlNode newNode = doc.CreateNode(XmlNodeType.Element, "PKGINFO", "");

                        //name属性を付ける
                        newNode.Attributes.Append(doc.CreateAttribute("name"));
                        //size属性を付ける
                        newNode.Attributes.Append(doc.CreateAttribute("size"));

                        //データを書き込む
                        doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD").AppendChild(newNode);
                    }

                    // パッケージ情報のダウンロード中パッケージダウンロード情報を更新する
                    nodePkg = doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD/PKGINFO");
                    nodePkg.Attributes["name"].Value = _packageName;
                    nodePkg.Attributes["size"].Value = _dataSize;

                    //地図SD情報ファイルを更新
                    doc.Save(_filePath);
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDownloadInfo()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":UpdateDownloadInfo()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }

        /// <summary>
        /// ダウンロード中情報の削除
        /// </summary>
        public void DelDownloadInfo()
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.all, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":DelDownloadInfo() call.");
                if (File.Exists(_filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    // xmlファイルを指定する
                    doc.Load(_filePath);

                    // Xpathで、再開用ダウンロードノードを取得
                    XmlNode nodeResume = doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD");
                    if (nodeResume != null)
                    {
                        //ダウンロード中の情報を削除する
                        XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD");
                        // After this removal, ReadMapSDFile skips PKGINFO, so _packageName and
                        // _dataSize keep whatever values the object already held.
                        node.RemoveChild(nodeResume);

                        //地図SD情報ファイルを更新
                        doc.Save(_filePath);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                    throw new Exception("地図SD情報ファイルが見当たりません。");
                }
            }
            catch (XmlException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":DelDownloadInfo()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _filePath, e.LineNumber.ToString(), e.LinePosition.ToString(), e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, STR_CLASSNAME + ":DelDownloadInfo()" + STR_EXCEPTION_STRING, e);
                throw e;
            }
        }
        #endregion

        #region privateメソッド
        
        #region CreateMapSDFile
        /// <summary>
        /// Builds an empty template with every element and attribute that the update and read paths
        /// select. Paths such as /ELNENO/MAPSD/SAVEINFO/ERROR rely on this exact structure. Any node
        /// renamed or dropped here must also change in those paths, or they return null. The
        /// template overwrites any existing file at _filePath.
        /// </summary>
        private void CreateFileModel()
        {
            //ＸＭＬ宣言，文字コード設定
            XmlDocument doc = new XmlDocument();
            // Save writes the document in the utf-8 encoding named in this declaration.
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(dec);

            //ルート要素を作成
            XmlElement root = doc.CreateElement("ELNENO");
            doc.AppendChild(root);

            // elnenoVersion属性を追加
            XmlAttribute attVersion = doc.CreateAttribute("elnenoVersion");
            // The format version stamped here is what UPDATE compares against. Raising ELNENO_VERSION
            // makes every older file be rebuilt on its next update.
            root.Attributes.Append(attVersion).Value = ELNENO_VERSION;

            //地図SD情報要素を作成　属性を追加
            XmlNode mapsdnode = doc.CreateNode(XmlNodeType.Element, "MAPSD", "");
            // Only elements and empty attributes are created here; no values or text are set, so
            // every value stays empty until UpdateMapSDInfo fills it.
            XmlNode naviinfonode;
            XmlNode freespnode;
            XmlNode endstatenode;
            XmlNode softnode;
            XmlNode dlnode;
            XmlNode saveinfonode;

            // MAPSD carries exactly pid, nickName and idcode, which UpdateMapSDInfo and
            // ReadMapSDInfo access by name without null checks.
            XmlAttribute attNode = doc.CreateAttribute("pid");
            mapsdnode.Attributes.Append(attNode);
            attNode = doc.CreateAttribute("nickName");
            mapsdnode.Attributes.Append(attNode);
            attNode = doc.CreateAttribute("idcode");
            mapsdnode.Attributes.Append(attNode);
            root.AppendChild(mapsdnode);

            //ナビ情報要素を作成　
            naviinfonode = doc.CreateNode(XmlNodeType.Element, "NAVIINFO", "");
            //空き容量要素を作成　
            freespnode = doc.CreateNode(XmlNodeType.Element, "FREESP", "");
            //終了ステータス要素を作成　
            endstatenode = doc.CreateNode(XmlNodeType.Element, "ENDSTATUS", "");
            //ソフトウェアネーム要素を作成
            softnode = doc.CreateNode(XmlNodeType.Element, "SOFTWARENAME", "");
            //ダウンロード用情報要素を作成　
            dlnode = doc.CreateNode(XmlNodeType.Element, "DLINFO", "");
            //Ｃ３切替情報要素を作成
            saveinfonode = doc.CreateNode(XmlNodeType.Element, "SAVEINFO", "");

            // MAPSD children come in this order: NAVIINFO, FREESP, ENDSTATUS, SOFTWARENAME,
            // DLINFO, SAVEINFO. All lookups go by path, so the order only shapes how the file
            // looks.
            mapsdnode.AppendChild(naviinfonode);
            mapsdnode.AppendChild(freespnode);
            mapsdnode.AppendChild(endstatenode);
            mapsdnode.AppendChild(softnode);
            mapsdnode.AppendChild(dlnode);
            mapsdnode.AppendChild(saveinfonode);

            //機器情報系
            //機種番号要素を作成
            XmlNode modelnode = doc.CreateNode(XmlNodeType.Element, "MODELNO", "");
            //製造番号要素を作成　
            XmlNode snonode = doc.CreateNode(XmlNodeType.Element, "SERIALNO", "");
            // プログラム版数情報要素を作成　
            XmlNode verinfonode = doc.CreateNode(XmlNodeType.Element, "VERSION", "");

            //地図更新情報要素を作成
            XmlNode mapupdnode = doc.CreateNode(XmlNodeType.Element, "MAPUPDINFO", "");

            naviinfonode.AppendChild(modelnode);
            naviinfonode.AppendChild(snonode);
            naviinfonode.AppendChild(verinfonode);
            naviinfonode.AppendChild(mapupdnode);

            //プログラム情報(プログラム版数，モジュール名，モジュール版数)
            //要素を作成　属性を追加
            XmlNode pgminfonode = doc.CreateNode(XmlNodeType.Element, "PROGRAM", "");
            // MODULE children are added to this PROGRAM later by UpdateMapSDInfo. The PROGRAM
            // under DLINFO uses the same element and attribute names, so only the path prefix
            // tells the two apart.
            attNode = doc.CreateAttribute("pkgversion");
            pgminfonode.Attributes.Append(attNode);
            XmlNode mapinfonode = doc.CreateNode(XmlNodeType.Element, "MAP", "");
            XmlNode mainmapnode = doc.CreateNode(XmlNodeType.Element, "MAINMAP", "");

            verinfonode.AppendChild(pgminfonode);
            verinfonode.AppendChild(mapinfonode);
            verinfonode.AppendChild(mainmapnode);

            //初期地図版数（地図番号系，地図更新情報系，地図制作情報系）
            //地図番号系版数（初期地図，全地図，差分地図）要素を作成
            XmlNode initmapid = doc.CreateNode(XmlNodeType.Element, "INITMAPID", "");
            // Each map number element gets a version and a sum attribute, which match the
            // "VERSION" and "SUM" keys of the three Hashtables.
            attNode = doc.CreateAttribute("version");
            initmapid.Attributes.Append(attNode);
            attNode = doc.CreateAttribute("sum");
            initmapid.Attributes.Append(attNode);

            XmlNode allmapid = doc.CreateNode(XmlNodeType.Element, "ALLMAPID", "");
            attNode = doc.CreateAttribute("version");
            allmapid.Attributes.Append(attNode);
            attNode = doc.CreateAttribute("sum");
            allmapid.Attributes.Append(attNode);

            XmlNode difmapid = doc.CreateNode(XmlNodeType.Element, "DIFMAPID", "");
            attNode = doc.CreateAttribute("version");
            difmapid.Attributes.Append(attNode);
            attNode = doc.CreateAttribute("sum");
            difmapid.Attributes.Append(attNode);

            mapinfonode.AppendChild(initmapid);
            mapinfonode.AppendChild(allmapid);
            mapinfonode.AppendChild(difmapid);

            //制作情報（初期地図，基本地図，差分地図）
            //版数要素を作成　属性を追加　
            XmlNode initnode = doc.CreateNode(XmlNodeType.Element, "INITMAP", "");
            initnode.Attributes.Append(doc.CreateAttribute("version"));

            XmlNode basenode = doc.CreateNode(XmlNodeType.Element, "BASEMAP", "");
            basenode.Attributes.Append(doc.CreateAttribute("version"));

            XmlNode difnode = doc.CreateNode(XmlNodeType.Element, "DIFFMAP", "");
            difnode.Attributes.Append(doc.CreateAttribute("version"));

            mainmapnode.AppendChild(initnode);
            mainmapnode.AppendChild(basenode);
            mainmapnode.AppendChild(difnode);

            //地図更新情報（アクティベート日付，無料更新日付，有料更新日付，ＷＥＢ更新日付）要素を作成
            XmlNode actnode = doc.CreateNode(XmlNodeType.Element, "ACTIVATEDATE", "");
            XmlNode freenode = doc.CreateNode(XmlNodeType.Element, "FREEUPDATEDATE", "");
            XmlNode paidnode = doc.CreateNode(XmlNodeType.Element, "PAIDUPDATEDATE", "");
            XmlNode webnode = doc.CreateNode(XmlNodeType.Element, "WEBUPDATEDATE", "");

            //ＷＥＢ管理者更新日付の追加
            XmlNode webadminnode = doc.CreateNode(XmlNodeType.Element, "WEBUPDATEADMINDATE", "");

            //開発用データ作成日付の追加
            XmlNode mktstartnode = doc.CreateNode(XmlNodeType.Element, "MARKETDEVSTARTDATE", "");

            // Each MAPUPDINFO child name here is also the key that UpdateMapSDInfo and
            // ReadMapSDInfo use in _mapUpdInfo.
            XmlNode res1node = doc.CreateNode(XmlNodeType.Element, "RESERVE1", "");
            XmlNode res2node = doc.CreateNode(XmlNodeType.Element, "RESERVE2", "");
            XmlNode detnode = doc.CreateNode(XmlNodeType.Element, "DETECTIONKEY", "");

            mapupdnode.AppendChild(actnode);
            mapupdnode.AppendChild(freenode);
            mapupdnode.AppendChild(paidnode);
            mapupdnode.AppendChild(webnode);
            mapupdnode.AppendChild(webadminnode);
            mapupdnode.AppendChild(mktstartnode);
            mapupdnode.AppendChild(res1node);
            mapupdnode.AppendChild(res2node);
            mapupdnode.AppendChild(detnode);

            //ダウンロード用情報（パッケージ版数要素，版数情報要素）を作成
            XmlNode dlversionnode = doc.CreateNode(XmlNodeType.Element, "VERSION", "");
            // DLINFO gets its own VERSION/PROGRAM pair, the path that UpdateDLInfo and ReadDLInfo
            // use; without it UpdateDLInfo silently changes nothing.
            dlnode.AppendChild(dlversionnode);

            XmlNode dlpgminfonode = doc.CreateNode(XmlNodeType.Element, "PROGRAM", "");
            attNode = doc.CreateAttribute("pkgversion");
            dlpgminfonode.Attributes.Append(attNode);
            dlversionnode.AppendChild(dlpgminfonode);

            //切替情報（地図，プログラム，カウント）を作成
            XmlNode savemapnode = doc.CreateNode(XmlNodeType.Element, "MAP", "");
            // SAVEINFO gets MAP, PROGRAM and ERROR, each with the single attribute UpdateSaveInfo
            // reads and writes; the count starts empty.
            attNode = doc.CreateAttribute("version");
            savemapnode.Attributes.Append(attNode);
            saveinfonode.AppendChild(savemapnode);
            XmlNode saveprgnode = doc.CreateNode(XmlNodeType.Element, "PROGRAM", "");
            attNode = doc.CreateAttribute("version");
            saveprgnode.Attributes.Append(attNode);
            saveinfonode.AppendChild(saveprgnode);
            XmlNode saveerrnode = doc.CreateNode(XmlNodeType.Element, "ERROR", "");
            attNode = doc.CreateAttribute("count");
            saveerrnode.Attributes.Append(attNode);
            saveinfonode.AppendChild(saveerrnode);

            //地図SD情報ファイルを更新
            doc.Save(_filePath);
        }

        /// <summary>
        /// Loads the file and writes the fields into it. In UPDATE mode it may instead delete the
        /// file, rebuild it through CreateFileModel and a CREATE call to itself, and return early.
        /// CREATE never recurses, so the recursion is at most one level deep.
        /// </summary>
        private void UpdateMapSDInfo(UpdateType type)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "入力情報：[更新種別:{0}]", type.ToString());

            if (File.Exists(_filePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // xmlファイルを指定する
                doc.Load(_filePath);

                #region 地図ＳＤ情報更新
                if (type.Equals(UpdateType.UPDATE))
                {
                    // Reset first, so the flag reports only the outcome of this call.
                    _restoreSalesMapSD = false;

                    //地図バージョンの比較　D-ROMと違った時はリカバリーを実施
                    XmlNode nodeMapVer = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/INITMAPID");
                    // Throws if INITMAPID has no version attribute. On a mismatch only the
                    // nickname is taken from the old file; end status, download info and save info
                    // are written from the current fields, which hold whatever was last read or
                    // set.
                    if (nodeMapVer.Attributes["version"].Value != (string)_initMapId["VERSION"])
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "物販SD対応:地図SD情報ファイルを再作成します。[{0}]",_filePath);

                        _nickName = doc.SelectSingleNode("/ELNENO/MAPSD").Attributes["nickName"].Value;
                        // The old file is deleted and the template written before the CREATE call,
                        // because CREATE writes into the template and needs the file to exist.
                        FolderMng.GetInstance().DeleteFile(_filePath);
                        CreateFileModel();
                        UpdateMapSDInfo(UpdateType.CREATE);
                        _restoreSalesMapSD = true;
                        return;
                    }

                    //地図SD情報のバージョンの比較　以前作成した地図SD情報と違う時は上書き
                    string elnenoVer = string.Empty;
                    XmlAttribute att = doc.SelectSingleNode("/ELNENO").Attributes["elnenoVersion"];
                    if (att != null)
                    {
                        elnenoVer = att.Value;
                    }

                    // A missing elnenoVersion attribute counts as an empty version, so a file written
                    // before the attribute existed is always rebuilt. The rebuild carries over the
                    // nickname, end status, download program info and save info. Everything else
                    // is rewritten from the current fields.
                    if (elnenoVer != ELNENO_VERSION)
                    {
                        //NICKNAME情報の取得
                        _nickName = doc.SelectSingleNode("/ELNENO/MAPSD").Attributes["nickName"].Value;

                        //終了ステータスの取得
                        _endStatus = doc.SelectSingleNode("/ELNENO/MAPSD/ENDSTATUS").InnerText;

                        //ダウンロード時の情報の取得
                        XmlNode nodeDL = doc.SelectSingleNode("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM");
                        // Read into the fields because CREATE writes DLINFO from
                        // _programVersionDL. The list is cleared first, so it ends up matching the
                        // old file exactly.
                        if (nodeDL != null)
                        {
                            // プログラム版数の取得
                            _pkgVersionDL = nodeDL.Attributes["pkgversion"].Value;

                            XmlNodeList dlNodelist = doc.SelectNodes("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM/MODULE");

                            // 作成していない場合はインスタンス作成
                            if (_programVersionDL == null)
                            {
                                _programVersionDL = new List<NmProgramVersion>();
                            }
                            else
                            {
                                _programVersionDL.Clear();
                            }

                            // モジュールと版数を取り出す
                            foreach (XmlNode tmp in dlNodelist)
                            {
                                XmlAttribute att2 = tmp.Attributes["name"];
                                string tmpName = att2.Value;
                                XmlAttribute att3 = tmp.Attributes["version"];
                                string tmpVer = att3.Value;

                                _programVersionDL.Add(new NmProgramVersion(tmpName, tmpVer));
                            }
                        }

                        //切替え情報の取得
                        XmlNode nodeSave = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO");
                        // An older file without SAVEINFO leaves the save fields unchanged. If
                        // SAVEINFO exists, its MAP, PROGRAM and ERROR children must all exist, or
                        // this throws.
                        if (nodeSave != null)
                        {
                            nodeSave = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                            _saveMapVersion = nodeSave.Attributes["version"].Value;
                            nodeSave = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                            _saveProgramVersion = nodeSave.Attributes["version"].Value;
                            nodeSave = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                            _saveCount = nodeSave.Attributes["count"].Value;
                        }

                        //地図SD情報ファイルの削除を行う
                        FolderMng.GetInstance().DeleteFile(_filePath);

                        // １．新規ファイル作成　地図ＳＤ情報テンプレート作成
                        CreateFileModel();

                        // ２．地図ＳＤ情報テンプレート情報更新
                        UpdateMapSDInfo(UpdateType.CREATE);
                        
                        // Logged after the rebuild, so the line appears only when the rebuild
                        // succeeded.
                        NMLOG.WriteLog(NMLOG.LOGTYPE.normal, NMLOG.FUNCTYPE.none, "異なるバージョンのため地図SD情報ファイルを更新します。:{0}",_filePath);

                        // The return keeps this call from writing into doc, which still holds the
                        // content of the file that was just replaced.
                        return;
                    }
                }

                // 地図ＳＤ情報ファイルの更新
                XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD");

                // 地図ＳＤ情報の属性を更新
                node.Attributes["pid"].Value = _pid;

                // pid and idcode are written on every call but nickName only on CREATE, so UPDATE
                // keeps the nickname the file already holds.
                node.Attributes["idcode"].Value = _idCode;

                if (type.Equals(UpdateType.CREATE))
                {
                    node.Attributes["nickName"].Value = _nickName;
                }
                #endregion

                #region ナビ情報更新
                // ナビ情報を更新する
                XmlNode nodeModel = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MODELNO");
                // Device info is overwritten on each call, so empty fields blank out the stored
                // model and serial number.
                nodeModel.InnerText = _modelNo;

                XmlNode nodeSerial = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/SERIALNO");
                nodeSerial.InnerText = _serialNo;

                // The installed module list is replaced as a whole: old MODULE children are
                // removed, then one is appended for each entry of _programVersion, in list order.
                XmlNode nodePgmVer = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/PROGRAM");
                nodePgmVer.Attributes["pkgversion"].Value = _pkgVersion;

                // 要素を取得
                XmlNodeList nodelist = doc.SelectNodes("/ELNENO/MAPSD/NAVIINFO/VERSION/PROGRAM/MODULE");
                foreach (XmlNode tmpnode in nodelist)
                {
                    nodePgmVer.RemoveChild(tmpnode);
                }
                // モジュールと版数を取り出す
                foreach (NmProgramVersion item in _programVersion)
                {
                    // MODULE要素を作成　属性を追加
                    XmlNode moduleNode = doc.CreateNode(XmlNodeType.Element, "MODULE", "");
                    //name属性
                    XmlAttribute attNodeName = doc.CreateAttribute("name");
                    attNodeName.Value = item.Id;
                    moduleNode.Attributes.Append(attNodeName);
                    //version属性
                    attNodeName = doc.CreateAttribute("version");
                    attNodeName.Value = item.Version;
                    moduleNode.Attributes.Append(attNodeName);

                    // 要素を追加
                    nodePgmVer.AppendChild(moduleNode);
                }

                //地図番号系
                XmlNode nodeIni = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/INITMAPID");
                // A key missing from the Hashtable yields null, and the cast to string keeps that
                // null.
                nodeIni.Attributes["version"].Value = (string)_initMapId["VERSION"];
                nodeIni.Attributes["sum"].Value = (string)_initMapId["SUM"];

                XmlNode nodeAll = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/ALLMAPID");
                nodeAll.Attributes["version"].Value = (string)_allMapId["VERSION"];
                nodeAll.Attributes["sum"].Value = (string)_allMapId["SUM"];

                XmlNode nodeDif = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/DIFMAPID");
                nodeDif.Attributes["version"].Value = (string)_difMapId["VERSION"];
                nodeDif.Attributes["sum"].Value = (string)_difMapId["SUM"];

                //地図情報
                XmlNode nodeVerIni = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/INITMAP");
                nodeVerIni.Attributes["version"].Value = _initMapVersion;

                XmlNode nodeVerBse = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/BASEMAP");
                nodeVerBse.Attributes["version"].Value = _baseMapVersion;

                XmlNode nodeVerDif = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/DIFFMAP");
                nodeVerDif.Attributes["version"].Value = _diffMapVersion;

                //空き容量
                XmlNode nodeFreeSp = doc.SelectSingleNode("/ELNENO/MAPSD/FREESP");
                // Free space is stored as element text, exactly as the string field holds it.
                nodeFreeSp.InnerText = _mapSDFreeSpace;

                //終了ステータス
                if (type.Equals(UpdateType.CREATE))
                {
                    // End status is written only on CREATE, so UPDATE keeps the status that
                    // UpdateEndStatus last stored.
                    XmlNode nodeEndStatus = doc.SelectSingleNode("/ELNENO/MAPSD/ENDSTATUS");
                    nodeEndStatus.InnerText = _endStatus;
                }

                //ソフトウェアネーム
                XmlNode nodeSoft = doc.SelectSingleNode("/ELNENO/MAPSD/SOFTWARENAME");
                // SOFTWARENAME is written unconditionally, though ReadMapSDInfo treats it as
                // optional.
                nodeSoft.InnerText = _softwareName;

                //地図更新情報
                XmlNode nodeACTDate = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/ACTIVATEDATE");
                // Each MAPUPDINFO element takes its text from the _mapUpdInfo entry of the same
                // name; an empty table writes null for each.
                nodeACTDate.InnerText = (string)_mapUpdInfo["ACTIVATEDATE"];

                XmlNode nodeFUpDate = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/FREEUPDATEDATE");
                nodeFUpDate.InnerText = (string)_mapUpdInfo["FREEUPDATEDATE"];

                XmlNode nodePUpDate = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/PAIDUPDATEDATE");
                nodePUpDate.InnerText = (string)_mapUpdInfo["PAIDUPDATEDATE"];

                XmlNode nodeWebUpDate = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/WEBUPDATEDATE");
                nodeWebUpDate.InnerText = (string)_mapUpdInfo["WEBUPDATEDATE"];

                XmlNode nodeWebUpAdmin = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/WEBUPDATEADMINDATE");
                nodeWebUpAdmin.InnerText = (string)_mapUpdInfo["WEBUPDATEADMINDATE"];

                XmlNode nodeMktDev = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/MARKETDEVSTARTDATE");
                nodeMktDev.InnerText = (string)_mapUpdInfo["MARKETDEVSTARTDATE"];

                XmlNode nodeRes1 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/RESERVE1");
                nodeRes1.InnerText = (string)_mapUpdInfo["RESERVE1"];

                XmlNode nodeRes2 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/RESERVE2");
                nodeRes2.InnerText = (string)_mapUpdInfo["RESERVE2"];

                XmlNode nodeDet = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/DETECTIONKEY");
                nodeDet.InnerText = (string)_mapUpdInfo["DETECTIONKEY"];

                //ダウンロード用情報の更新
                if (type.Equals(UpdateType.CREATE))
                {
                    // Download info is written only on CREATE, so UPDATE keeps the DLINFO that
                    // UpdateDLInfo stored. A null _programVersionDL is accepted here and leaves no
                    // MODULE entries.
                    XmlNode nodeDLPgmVer = doc.SelectSingleNode("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM");
                    nodeDLPgmVer.Attributes["pkgversion"].Value = _pkgVersionDL;

                    // 要素を取得
                    XmlNodeList nodelistDL = doc.SelectNodes("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM/MODULE");
                    foreach (XmlNode tmpnode in nodelistDL)
                    {
                        nodeDLPgmVer.RemoveChild(tmpnode);
                    }
                    // モジュールと版数を取り出す
                    if (_programVersionDL != null)
                    {
                        foreach (NmProgramVersion item in _programVersionDL)
                        {
                            // MODULE要素を作成　属性を追加
                            XmlNode moduleNode = doc.CreateNode(XmlNodeType.Element, "MODULE", "");
                            //name属性
                            XmlAttribute attNodeName = doc.CreateAttribute("name");
                            attNodeName.Value = item.Id;
                            moduleNode.Attributes.Append(attNodeName);
                            //version属性
                            attNodeName = doc.CreateAttribute("version");
                            attNodeName.Value = item.Version;
                            moduleNode.Attributes.Append(attNodeName);

                            // 要素を追加
                            nodeDLPgmVer.AppendChild(moduleNode);
                        }
                    }
                }
                #endregion

                #region C3切替要素の更新
                if (type.Equals(UpdateType.CREATE))
                {
                    // Save info is likewise written only on CREATE; this is how a rebuild puts
                    // back the values read from the old file.
                    XmlNode nodesavemap = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                    nodesavemap.Attributes["version"].Value = _saveMapVersion;

                    XmlNode nodesaveprg = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                    nodesaveprg.Attributes["version"].Value = _saveProgramVersion;

                    XmlNode nodesaveerror = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                    nodesaveerror.Attributes["count"].Value = _saveCount;

                }
                #endregion

                // 地図ＳＤ情報ファイルを更新
                doc.Save(_filePath);

                // Leaves before the error path below, which only a missing file reaches.
                return;

            }

            // Reached only when the file is missing; both CREATE and UPDATE need it to exist.
            NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
            throw new Exception("地図SD情報ファイルが見当たりません。");
        }
        #endregion

        #region ReadMapSDFile
        /// <summary>
        /// Copies the file into the fields. Elements the template always contains are read without
        /// null checks, so a file lacking them throws. RESUMEDOWNLOAD, SOFTWARENAME, the MAPUPDINFO
        /// children, DLINFO and SAVEINFO are checked, and when one is absent the matching fields
        /// keep their earlier values.
        /// </summary>
        private void ReadMapSDInfo()
        {
            if (File.Exists(_filePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // xmlファイルを指定する
                doc.Load(_filePath);

                // Xpathで、ルートの属性を取得
                XmlNode node0 = doc.SelectSingleNode("/ELNENO");

                // 属性取得
                XmlAttribute att0 = node0.Attributes["elnenoVersion"];
                // Without the attribute, _elnenoVersion keeps its initial "1.0".
                if (att0 != null)
                {
                    _elnenoVersion = att0.Value;
                }

                // Xpathで、地図ＳＤ情報ノードを取得
                XmlNode node = doc.SelectSingleNode("/ELNENO/MAPSD");

                // pid属性取得
                XmlAttribute att1 = node.Attributes["pid"];
                _pid = att1.Value;
                // nickName属性取得
                XmlAttribute att2 = node.Attributes["nickName"];
                _nickName = att2.Value;
                //id code属性取得
                XmlAttribute att3 = node.Attributes["idcode"];
                _idCode = att3.Value;

                // Xpathで、機器ノードを取得
                XmlNode node1 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MODELNO");
                // 機種情報取得
                _modelNo = node1.InnerText;

                XmlNode node2 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/SERIALNO");
                // 製造番号取得
                _serialNo = node2.InnerText;

                XmlNode node3 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/PROGRAM");
                // プログラム版数取得
                XmlAttribute att4 = node3.Attributes["pkgversion"];
                _pkgVersion = att4.Value;

                // プログラム版数の詳細情報
                XmlNodeList node4 = doc.SelectNodes("/ELNENO/MAPSD/NAVIINFO/VERSION/PROGRAM/MODULE");

                // 作成していない場合はインスタンス作成
                if (_programVersion == null)
                {
                    // Unlike ReadDLInfo, an existing list is not cleared, so entries are added
                    // after any it already holds.
                    _programVersion = new List<NmProgramVersion>();
                }

                // モジュールと版数を取り出す
                foreach (XmlNode tmp in node4)
                {
                    XmlAttribute att5 = tmp.Attributes["name"];
                    string tmpName = att5.Value;
                    XmlAttribute att6 = tmp.Attributes["version"];
                    string tmpVer = att6.Value;

                    _programVersion.Add(new NmProgramVersion(tmpName, tmpVer));
                }

                // Xpathで、地図版数ノードを取得
                // 番号系
                XmlNode node11 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/INITMAPID");

                // 版数の取得
                XmlAttribute att11 = node11.Attributes["version"];
                // Stored under the same "VERSION" key that UpdateMapSDInfo compares, so a read
                // followed by UpdateMapSDFile, with no change in between, sees the file's own
                // initial map version and is not rebuilt for that reason.
                _initMapId["VERSION"] = att11.Value;

                XmlAttribute att12 = node11.Attributes["sum"];
                _initMapId["SUM"] = att12.Value;

                XmlNode node12 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/ALLMAPID");

                // 版数の取得
                XmlAttribute att13 = node12.Attributes["version"];
                _allMapId["VERSION"] = att13.Value;

                XmlAttribute att14 = node12.Attributes["sum"];
                _allMapId["SUM"] = att14.Value;

                XmlNode node13 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAP/DIFMAPID");

                // 版数の取得
                XmlAttribute att15 = node13.Attributes["version"];
                _difMapId["VERSION"] = att15.Value;

                XmlAttribute att16 = node13.Attributes["sum"];
                _difMapId["SUM"] = att16.Value;

                // ディレクトリと版数
                XmlNode node21 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/INITMAP");
                _initMapVersion = node21.Attributes["version"].Value;

                XmlNode node22 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/BASEMAP");
                _baseMapVersion = node22.Attributes["version"].Value;

                XmlNode node23 = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/VERSION/MAINMAP/DIFFMAP");
                _diffMapVersion = node23.Attributes["version"].Value;

                // dataSize属性取得
                XmlNode dataNode = doc.SelectSingleNode("/ELNENO/MAPSD/RESUMEDOWNLOAD/PKGINFO");
                // RESUMEDOWNLOAD exists only between UpdateDownloadInfo and DelDownloadInfo, so
                // its absence is normal.
                if (dataNode != null)
                {
                    XmlAttribute att7 = dataNode.Attributes["name"];
                    _packageName = att7.Value;
                    XmlAttribute att8 = dataNode.Attributes["size"];
                    _dataSize = att8.Value;
                }
                // 空きディスク容量取得
                XmlNode freeNode = doc.SelectSingleNode("/ELNENO/MAPSD/FREESP");
                _mapSDFreeSpace = freeNode.InnerText;

                //終了ステータスの取得
                XmlNode stNode = doc.SelectSingleNode("/ELNENO/MAPSD/ENDSTATUS");
                _endStatus = stNode.InnerText;

                //ソフトウェアネームの取得
                XmlNode nvStNode = doc.SelectSingleNode("/ELNENO/MAPSD/SOFTWARENAME");
                // Files written without SOFTWARENAME are still accepted; _softwareName then keeps
                // its earlier value.
                if (nvStNode != null)
                {
                    _softwareName = nvStNode.InnerText;
                }

                //アクティベート取得
                XmlNode actNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/ACTIVATEDATE");
                if (actNode != null)
                {
                    // Each present MAPUPDINFO child sets or overwrites its key, and absent ones
                    // leave any earlier entry in the table.
                    _mapUpdInfo["ACTIVATEDATE"] = actNode.InnerText;
                }

                //無料更新取得
                XmlNode freeUpdNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/FREEUPDATEDATE");
                if (freeUpdNode != null)
                {
                    _mapUpdInfo["FREEUPDATEDATE"] = freeUpdNode.InnerText;
                }

                // 有料更新情報取得
                XmlNode PaidUpNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/PAIDUPDATEDATE");
                if (PaidUpNode != null)
                {
                    _mapUpdInfo["PAIDUPDATEDATE"] = PaidUpNode.InnerText;
                }

                //ＷＥＢ更新取得
                XmlNode webNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/WEBUPDATEDATE");
                if (webNode != null)
                {
                    _mapUpdInfo["WEBUPDATEDATE"] = webNode.InnerText;
                }

                //ＷＥＢ管理者更新取得
                XmlNode webAdminNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/WEBUPDATEADMINDATE");
                if (webAdminNode != null)
                {
                    _mapUpdInfo["WEBUPDATEADMINDATE"] = webAdminNode.InnerText;
                }

                //開発用データ作成日付
                XmlNode mrtStNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/MARKETDEVSTARTDATE");
                if (mrtStNode != null)
                {
                    _mapUpdInfo["MARKETDEVSTARTDATE"] = mrtStNode.InnerText;
                }

                //予約1
                XmlNode res1node = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/RESERVE1");
                if (res1node != null)
                {
                    _mapUpdInfo["RESERVE1"] = res1node.InnerText;
                }

                //予約2
                XmlNode res2node = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/RESERVE2");
                if (res2node != null)
                {
                    _mapUpdInfo["RESERVE2"] = res2node.InnerText;
                }

                // 判別キー取得
                XmlNode detNode = doc.SelectSingleNode("/ELNENO/MAPSD/NAVIINFO/MAPUPDINFO/DETECTIONKEY");
                if (detNode != null)
                {
                    _mapUpdInfo["DETECTIONKEY"] = detNode.InnerText;
                }
                
                // 中断時の情報
                XmlNode dlpgmver = doc.SelectSingleNode("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM");
                // Same reading as ReadDLInfo, except that the list is not cleared first, so
                // entries are added after any it already holds.
                if (dlpgmver != null)
                {
                    // プログラム版数の取得
                    XmlAttribute attDL1 = dlpgmver.Attributes["pkgversion"];
                    _pkgVersionDL = attDL1.Value;

                    XmlNodeList nodelist = doc.SelectNodes("/ELNENO/MAPSD/DLINFO/VERSION/PROGRAM/MODULE");

                    // 作成していない場合はインスタンス作成
                    if (_programVersionDL == null)
                    {
                        _programVersionDL = new List<NmProgramVersion>();
                    }

                    // モジュールと版数を取り出す
                    if (nodelist != null)
                    {
                        foreach (XmlNode tmp in nodelist)
                        {
                            XmlAttribute attDL2 = tmp.Attributes["name"];
                            string tmpName = attDL2.Value;
                            XmlAttribute attDL3 = tmp.Attributes["version"];
                            string tmpVer = attDL3.Value;
                            _programVersionDL.Add(new NmProgramVersion(tmpName, tmpVer));
                        }
                    }
                }

                // C3更新用の取得
                XmlNode Saveinfo = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO");
                // Files written without SAVEINFO are accepted. When it exists, MAP, PROGRAM and
                // ERROR must all exist, or this throws.
                if (Saveinfo != null)
                {
                    Saveinfo = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/MAP");
                    _saveMapVersion = Saveinfo.Attributes["version"].Value;
                    Saveinfo = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/PROGRAM");
                    _saveProgramVersion = Saveinfo.Attributes["version"].Value;
                    Saveinfo = doc.SelectSingleNode("/ELNENO/MAPSD/SAVEINFO/ERROR");
                    _saveCount = Saveinfo.Attributes["count"].Value;
                }
            }
            else
            {
                // Raised as a plain Exception, which ReadMapSDFile logs and rethrows.
                NMLOG.WriteLog(NMLOG.LOGTYPE.error, NMLOG.FUNCTYPE.none, "地図SD情報ファイルが見当たりません。:{0}", _filePath);
                throw new Exception("地図SD情報ファイルが見当たりません。");
            }
        }
        #endregion

        #endregion
    }
}
