/*
 * A lazily created singleton that keeps the signed-in account, the child's profile, the unread
 * counters and two level-selection maps in PlayerPrefs. Creating the instance reads everything
 * once. Save writes the profile as JSON and each level map as a list of "level:0/1" pairs, and
 * ClearAll resets the profile and then saves. GetAccount and GetApplicationTips run an HTTP
 * request on the given MonoBehaviour, copy the reply into obj, save and call back.
 * GetNewVersionInfo only builds a CurrentVersionInfo for its callback. After a failed reply,
 * GetApplicationTips still calls back, but the other two do not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AliyunOss;
using SimpleJSON;
using UnityEngine;

namespace PriveRia
{
    // 本地配置：当前账号与宝宝资料、各种标记，保存在 PlayerPrefs
    public class ConfigManager
    {
        /// <summary>
        /// Read and Save convert this class with JsonUtility, so only these public fields are
        /// stored and loaded.
        /// </summary>
        [Serializable]
        public class ConfigObj
        {
            public string AccountId = string.Empty;
            public string UserToken = string.Empty;
            public string Phone = string.Empty;
            public string InfantId = string.Empty;
            public string KidName = string.Empty;
            public string NickName = string.Empty;
            public string KidGender = string.Empty;
            // 1 男孩，2 女孩
            public int KidGenderValue;
            public string KidBirthday = string.Empty;
            public string KidAvatar = string.Empty;
            public string OrganId = string.Empty;
            public string OrganCode = string.Empty;
            public string OrganName = string.Empty;
            public int UnReadMsgCount;
            public int UnReadCommentCount;
            public int UnReadCreativeLibraryCount;
            // 领取课程状态：-1 未查询，0 未领取，1 已领取
            public int CourseReceiveStatus = -1;
            public bool IsHasNewVersion;
            public bool isControl;
        }

        private const string ConfigKey = "Config";
        private const string LevelKey = "LevelDisplayState";
        private const string CourseLevelKey = "CourseNameLevel";
        // 课程级别数
        private const int LevelCount = 4;
        private const string AppVersion = "1.0";

        private static ConfigManager instance;

        public ConfigObj obj = new ConfigObj();

        // 课程级别 -> 是否选中（地图、课程列表按选中的级别显示）
        public Dictionary<int, bool> LevelDisplayState { get; private set; }

        // 选择课程弹窗的级别 -> 是否选中
        public Dictionary<int, bool> CourseNameLevel { get; private set; }

        public string Version
        {
            get { return AppVersion; }
        }

        public static ConfigManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ConfigManager();
                instance.Read();
            }
            return instance;
        }

        private void Read()
        {
            string json = PlayerPrefs.GetString(ConfigKey);
            // An empty stored string, such as on the first run, gives a new ConfigObj with the
            // defaults above.
            obj = string.IsNullOrEmpty(json) ? new ConfigObj() : JsonUtility.FromJson<ConfigObj>(json);
            LevelDisplayState = ReadLevels(LevelKey);
            CourseNameLevel = ReadLevels(CourseLevelKey);
        }

        // 形如 "1:1,2:0"；没有时选中第一级
        private static Dictionary<int, bool> ReadLevels(string key)
        {
            // Levels 1 to 4 all start present with only level 1 selected, and stored pairs then
            // override them. For example, "2:1,1:0" gives {1:false, 2:true, 3:false, 4:false}. Any
            // value other than "1" reads as false.
            Dictionary<int, bool> levels = new Dictionary<int, bool>();
            for (int level = 1; level <= LevelCount; level++)
            {
                levels[level] = level == 1;
            }
            foreach (string pair in PlayerPrefs.GetString(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(':');
                levels[int.Parse(parts[0])] = parts[1] == "1";
            }
            return levels;
        }

        private static string WriteLevels(Dictionary<int, bool> levels)
        {
            // For example, {1:true, 2:false} becomes "1:1,2:0", the format ReadLevels parses.
            return string.Join(",", levels.Select(p => p.Key + ":" + (p.Value ? "1" : "0")));
        }

        public void Load(MonoBehaviour owner, Action onLoaded)
        {
            // This reads PlayerPrefs again and replaces obj and both level maps, so changes that
            // were not saved are lost.
            Read();
            // 对象存储的设置（课程页的视频要用）也在启动时取
            AliyunOssConfig.SetConfig(owner);
            // onLoaded runs right after SetConfig returns.
            onLoaded();
        }

        public void Save()
        {
            PlayerPrefs.SetString(ConfigKey, JsonUtility.ToJson(obj));
            PlayerPrefs.SetString(LevelKey, WriteLevels(LevelDisplayState));
            PlayerPrefs.SetString(CourseLevelKey, WriteLevels(CourseNameLevel));
            PlayerPrefs.Save();
        }

        // 退出登录：清掉账号资料
        public void ClearAll()
        {
            // Only the account profile is reset and written; the level maps stay as they are.
            obj = new ConfigObj();
            Save();
        }

        // 审核账号不显示分享
        public int ShowState()
        {
            return obj.AccountId == "57" ? 0 : 1;
        }

        #region 服务器数据
        // 取账号下的宝宝、园所和未读数
        public void GetAccount(MonoBehaviour owner, Action onDone, bool withToken)
        {
            GetAccount req = new GetAccount();
            req.AccountId = obj.AccountId;
            // The request runs as a coroutine on owner, so it ends if owner's object is disabled
            // or destroyed. onDone is not called on failure, so callers get no signal then.
            owner.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetAccount, req, (JSONNode N) =>
            {
                if (N["ReturnCode"].AsInt != (int)EM_ReturnCode.HTTPApiCode_Success)
                {
                    Debug.LogError("GetAccount: " + N["Message"].Value);
                    return;
                }
                JSONNode data = N["Data"];
                obj.Phone = data["Phone"];
                obj.InfantId = data["InfantId"];
                obj.KidName = data["Name"];
                obj.NickName = data["NickName"];
                obj.KidGenderValue = data["Gender"].AsInt;
                // Gender 1 maps to 男 and 2 maps to 女. Any other value gives an empty label, while
                // KidGenderValue keeps the raw number.
                obj.KidGender = obj.KidGenderValue == 2 ? "女" : obj.KidGenderValue == 1 ? "男" : string.Empty;
                obj.KidBirthday = data["Birth"];
                obj.KidAvatar = data["Avatar"];
                // An OrganId of "0" is stored as empty, so an empty string marks that no
                // organisation is set.
                obj.OrganId = data["OrganId"].Value == "0" ? string.Empty : data["OrganId"].Value;
                obj.OrganCode = data["OrganCode"];
                obj.OrganName = data["OrganName"];
                obj.UnReadMsgCount = data["UnReadMsgCount"].AsInt;
                obj.UnReadCommentCount = data["UnReadCommentCount"].AsInt;
                obj.UnReadCreativeLibraryCount = data["UnReadCreativeLibraryCount"].AsInt;
                // The data is saved before onDone, so anything the callback reads from PlayerPrefs
                // already has the new values.
                Save();
                onDone();
            }, withToken, string.Empty, null, API_VER.VER_11));
        }

        // 刷新领取课程状态
        public void GetApplicationTips(MonoBehaviour owner, Action onDone)
        {
            CheckApplicationTips req = new CheckApplicationTips();
            req.AccountId = obj.AccountId.ToInt();
            req.InfantId = obj.InfantId.ToInt();
            req.OrganId = obj.OrganId.ToInt();
            owner.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CheckApplicationTips, req, (JSONNode N) =>
            {
                if (N["ReturnCode"].AsInt == (int)EM_ReturnCode.HTTPApiCode_Success)
                {
                    obj.CourseReceiveStatus = N["Data"]["CourseReceiveStatus"].AsInt;
                    Save();
                }
                // onDone runs whether or not the request succeeded; on failure the status keeps
                // its previous value.
                onDone();
            }, true));
        }

        // 查询最新版本
        public void GetNewVersionInfo(MonoBehaviour owner, Action<CurrentVersionInfo> onResult)
        {
            GetBuildVersion req = new GetBuildVersion();
            // Parsing with the invariant culture makes "1.0" read as 1.0 even on devices whose
            // locale uses a decimal comma.
            req.CurrentVersion = float.Parse(AppVersion, CultureInfo.InvariantCulture);
            req.CurrentPlatform = 2;
            req.unityVersion = Application.unityVersion;
            req.channel = "official";
            owner.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetBuildVersion, req, (JSONNode N) =>
            {
                if (N["ReturnCode"].AsInt != (int)EM_ReturnCode.HTTPApiCode_Success)
                {
                    // On failure onResult is not called at all.
                    return;
                }
                JSONNode data = N["Data"];
                CurrentVersionInfo info = new CurrentVersionInfo();
                info.Upgrade = data["Upgrade"].AsBool;
                info.UpgradeForced = data["UpgradeForced"].AsBool;
                info.VersionCode = data["VersionCode"].AsInt;
                info.VersionName = data["VersionName"];
                info.DownloadUrl = data["DownloadUrl"];
                info.UpgradeMsgs = data["UpgradeMsgs"];
                onResult(info);
            }));
        }
        #endregion
    }
}
