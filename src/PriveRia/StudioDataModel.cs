/*
 * Declares request payload types, grouped by feature region; each is a set of public fields that
 * callers fill before the object is turned into JSON and uploaded. The types hold no logic apart
 * from a few default values. Several types share near-identical field sets, such as AddInfant and
 * EditInfant, or SaveH5Work and PublicH5Work. ID fields are strings in some types and ints in
 * others, and field casing varies, as in infantId versus InfantId. A new field must therefore
 * follow the type and casing used by its neighbours.
 */
using System.Collections.Generic;
using System;

namespace PriveRia {
    #region 公共请求data
    /// <summary>
    /// Holds a username and password pair and is the only type in this file marked [Serializable].
    /// </summary>
    [Serializable]
    public class UserMsg {
        public string username, password;
    }
    #endregion

    #region 请求data，用于解析成Json并上传

    #region 登录APP

    /// <summary>
    /// An empty payload whose explicit constructor does nothing, so an instance carries no fields
    /// at all.
    /// </summary>
    public class Launch {
        public Launch(){
        }
    }

    public class GetSignUpCode {
        /// <summary>
        /// RegionCode is the dialling region that goes with the phone number.
        /// </summary>
        public string Phone, RegionCode;  //手机号码、天猫国际手机对应的区号
    }

    public class SignUpCheck {
        /// <summary>
        /// The minimum password length of four is only documented; nothing in this type enforces
        /// it.
        /// </summary>
        public string Phone, CheckCode, Password, RegionCode; //手机号码、验证码、账号登录密码（最少四位）、天猫国际手机对应的区号
    }

    /// <summary>
    /// Every field is a string, including Gender and Birth, so the caller decides their format.
    /// AccountId ties the new child profile to an account.
    /// </summary>
    public class AddInfant {
        public string Name, NickName; //宝宝姓名、宝宝昵称
        public string Gender; //宝宝性别
        public string Birth; //出身日期
        public string Province, City, District; //省、城市、区
        public string AccountId; //账户Id
        public string Avatar; //上传的图片
        public string OrganCode; //机构码
    }

    /// <summary>
    /// Has the same fields as AddInfant, except that InfantId selects the existing profile in place
    /// of AccountId.
    /// </summary>
    public class EditInfant {
        public string Name, NickName; //宝宝姓名、宝宝昵称
        public string Gender; //宝宝性别
        public string Birth; //出身日期
        public string Province, City, District; //省、城市、区
        public string InfantId; //宝宝Id
        public string Avatar; //上传的图片
        public string OrganCode; //机构码
    }

    public class BindingOrgan {
        public string InfantId; //宝宝Id
        public string OrganCode; //机构码
    }

    public class Login {
        public string Phone, Password, RegionCode; //手机号码、登录密码、天猫国际手机对应的区号
    }

    public class GetAccount {
        public string AccountId; //账户ID
    }

    public class ForgetPassword {
        public string Phone, RegionCode; //手机号码、天猫国际手机对应的区号
    }

    public class CheckForgetPasswordCode {
        /// <summary>
        /// Unlike ForgetPassword, this type sends no RegionCode.
        /// </summary>
        public string Phone, CheckCode, Password; //手机号码、验证码、账号登录密码（最少四位）
    }

    public class NewPassword {
        public string Password; //账号登录密码（最少四位）
    }
    #endregion

    #region 课程卡
    public class ScanCourseCard
    {
        public string CourseCode;         //扫描到的课程卡
        public string InfantId;         //宝宝ID
        /// <summary>
        /// CourseId is an int here, while GetCourseContent and GetCourseResources hold course IDs
        /// as strings.
        /// </summary>
        public int CourseId;         //课程ID
    }

    public class LoadCourseCardList
    {
        public string InfantId;         //宝宝ID
    }

    public class SearchCourseCardList
    {
        public string InfantId;    //宝宝ID
        public string LevelId; //课程关卡
        public int CourseType; //课程类型
        public bool ARFilter;   //是否筛选高级特性关键字 false全部筛选  True 为进阶课程  
        /// <summary>
        /// Sets ARFilter to false, which is also bool's default, so a new instance asks for the
        /// unfiltered list.
        /// </summary>
        public SearchCourseCardList()
        {
            this.ARFilter = false;
        }
    }
    public class SearchCourseContentList
    {
        public string InfantId;         //宝宝ID
        public string Id;  //课程卡ID
    }

    public class GetCourseContent
    {
        public string InfantId;    //宝宝ID
        public string CourseId;       //课程ID
    }

    public class GetCourseResources
    {
        public string CourseId;       //课程ID
    }

    /// <summary>
    /// Per the MusicId note, only one of MusicId and AudioURL is meant to be filled, but nothing
    /// here checks that.
    /// </summary>
    public class SaveH5Work
    {
        public string InfantId;    //宝宝ID
        public string CourseId;   //课程Id
        public string VideoURL;    //视频地址
        public string AudioURL;    //音频地址
        public string ImgURL;    //图片地址
        public string MusicId;    //歌曲ID（MusicId与AudioURL只需要传一个）
        public string TemplateId;    //模板ID
        public string Describ;      //作品描述
        public string Name;      //作品名称
    }

    /// <summary>
    /// Carries one file's raw bytes.
    /// </summary>
    public class UploadFile
    {
        public byte[] File;      //文件数据
    }

    public class UploadFileList
    {
        /// <summary>
        /// Holds several files' bytes; the list stays null until a caller assigns it.
        /// </summary>
        public List<byte[]> File;      //文件数据
    }

    public class GetAwardWork
    {
        public string InfantId;//宝宝ID
        public string CourseId;//课程ID
    }
    #endregion

    #region 机构端

    public class GetOrganH5Work
    {
        public string InfantId;//宝宝ID
        public string CourseId;//课程ID
    }
    #endregion

    #region 新闻

    /// <summary>
    /// An empty payload, like BannerNews below.
    /// </summary>
    public class GetNotifyList
    {

    }
    public class GetNotify
    {
        public string NotifyId;       //新闻ID
    }


    public class GetH5WorkInfo
    {
        public string InfantId;    //宝宝ID
        public string CourseId;   //课程Id
    }

    public class BannerNews
    {

    }
    #endregion

    #region 首页
    public class IndexBanner
    {
        /// <summary>
        /// InfantId is an int here, unlike the string IDs in the course card types.
        /// </summary>
        public int Quantity;       //数量
        public int InfantId;       //宝宝ID
    }

    public class IndexDailyFeatured
    {
        /// <summary>
        /// Paging has no defaults here, so PageIndex and PageSize start at 0 unless set.
        /// </summary>
        public int PageIndex;              //页码
        public int PageSize;               //每页数量
        public int InfantId;               //宝宝ID
        public int SearchType;             //搜索类型
    }
    public class GetNews
    {
        public string Id;       //新闻ID
    }

    #endregion

    #region 大家都在画→优秀作品

    public class CreativeWork
    {
        public string OrganId;
    }

    public class ArtWorkList
    {
        /// <summary>
        /// Defaults ask for the first page of five items.
        /// </summary>
        public int PageIndex =1;       //页码
        public int PageSize = 5;       //每页显示数量
        public int InfantId;       //宝宝ID
        public int CourseLevelsId;     //课程关卡ID
        public int DateTimeType;   //时间类型（1全部2本年3本月）
        /// <summary>
        /// Holds a comma-separated ID list, for example "3,7,12".
        /// </summary>
        public string CourseIds;      //课程Ids,以英文逗号为分割
        public string CourseGroups;   //课程所属类型,以英文逗号为分割
        public int SortType;       //排序类型（1按活跃度排序2按时间排序）
        public int CreativeThemeId;//创作主类Id
    }

    #region 顶部搜索框全局搜索
    public class GlobalSearchParam
    {
        public string KeyWord;                //关键词
        /// <summary>
        /// Defaults ask for the first page with ten results, twice the page size of the other list
        /// requests.
        /// </summary>
        public int PageIndex = 1;       //页码
        public int PageSize = 10;       //每页显示数量
        public int InfantId;       //宝宝ID
        public int OrganId;        //机构ID
    }

    #endregion 

    public class MyArtWorkList
    {
        public int PageIndex =1;       //页码
        public int PageSize = 5;       //每页显示数量
        public int InfantId;       //宝宝ID
    }
    #endregion

    #region 设置

    public class ChangePassword
    {
        public string Phone;               //手机号
        public string Password;            //原密码
        public string NewPassword;         //新密码
    }

    public class HelpAndFeedBack
    {
        public string ContentInfo;
        public string TelPhone;
        /// <summary>
        /// Images is a single string, not a list.
        /// </summary>
        public string Images;
    }

    /// <summary>
    /// Extends the feedback fields with Labels and the reported artwork's ID and name.
    /// </summary>
    public class FeedBackReportAdd
    {
        public string ContentInfo;
        public string TelPhone;
        public string Labels;
        public string Images;
        public int ArtworkId;
        public string ArtworkName;
    }
    #endregion

    #region 收藏
    public class MyCollectionList
    {
        public int PageIndex =1;       //页码
        public int PageSize = 5;       //每页显示数量
        public int InfantId;       //宝宝ID
        public int Type;         //1优秀作品2经典课程       
    }

    public class InfantCollectionAdd
    {                            
        public int InfantId;       //宝宝ID
        /// <summary>
        /// Type and ContentID are undocumented; InfantLikeAdd below uses exactly the same three
        /// fields.
        /// </summary>
        public int Type;          
        public int ContentID;          
    }
    public class InfantLikeAdd
    {                            
        public int InfantId;         
        public int Type;         
        public int ContentID;          
    }
    #endregion

    #region 绑定平台设备
    public class BindingDevice
    {
        public int InfantId;       //宝宝ID
        public int OrganId;       //机构ID
        public string UniqueId;       //唯一标识
        /// <summary>
        /// Platform codes here are 1 for iOS and 9 for Android, which differ from the codes in
        /// Api_AddEventAnalytics.
        /// </summary>
        public int PlatformType;       //平台类型1iOS9Android
        public int OpType;       //操作类型1启动2停用
    }
    #endregion

    #region 通知
    public class MyMessageList
    {
        public int PageIndex =1;       //页码
        public int PageSize = 5;       //每页显示数量
        public int InfantId;       //宝宝ID
    }
    #endregion

    #region 评论
    public class AllCommentList
    {
        public int SearchType;       //1child,2organ
        public int InfantId;       //宝宝ID
        public int ParentType;       //1优秀作品，2课程
    }

    public class CourseTaskComplete
    {
        public int InfantId;       //宝宝ID
        // 完成类型 1.课程音频播放完成  2.课程视频播放完成  3.视频渲染完成  4.音频渲染完成  5.课程Web素材加载完成
        public int CompleteType;       
        public int CourseId;       //课程Id
    }
    
    public class CommentDelete
    {
        public int Id;       //评论ID
    }
    #endregion

    #region 收集app事件
    public class Api_AddEventAnalytics
    {
        /// <summary>
        /// Uses its own platform numbering, so it must not be mixed with BindingDevice's codes.
        /// </summary>
        public int PlatformType;       //端类型1IOS，2Unity架包，3Android
        public int InfantId;       //宝宝ID
        public int OrganId;       //机构ID
        public int EventType;       //事件类型1APP端红点事件2儿童端红点事件3作品3D事件4作品视频事件5登陆记录6退出记录
        public string EventId;       //事件Id
        public string EventTitle;       //事件标题
        /// <summary>
        /// Content is a JSON document carried as a string.
        /// </summary>
        public string Content;       //{"ResourceId":1,"Code":"CardCode","CourseId":1} Code为手工设备的课程卡或课程级别卡等信息
    }
    #endregion

    #region 获取AppStore版本信息
    public class GetBuildVersion
    {
        /// <summary>
        /// The version is sent as one floating-point number, such as 1.5.
        /// </summary>
        public float CurrentVersion;       //当前app的版本
        public int CurrentPlatform;       //1-IOS 2-ANDROID
        public string unityVersion;       //unity的hash值
        public string channel;       //当前channel的版本信息
    }
    #endregion

    #region 获取学生所有已处理课程级别 HttpManager.Instance.GetStudentUnlockCourseLevel
    /// <summary>
    /// Field names here are lower camel case, unlike most other request types.
    /// </summary>
    public class UnlockedCourseLevels
    {
        public int infantId;       // 宝宝id

        public int courseType;       // 课程类型
    }
    #endregion

    #region 扫描课程卡 -> 通过课程级别后，扫码通过下一层级课程卡
    public class ScanCourseClassifyCardParam
    {
        public int InfantId;       // 宝宝id

        /// <summary>
        /// The code read from a physical course card.
        /// </summary>
        public string ScanCode;       // 手工课程卡

        public int CourseType;       // 课程类型

        public int CourseLevel;       // 课程级别
    }
    #endregion

    #region 公开Unity 课程作品到修改页

    /// <summary>
    /// Matches SaveH5Work plus CreativeTheme.
    /// </summary>
    public class PublicH5Work
    {
        public string InfantId;    //宝宝ID
        public string CourseId;   //课程Id
        public string VideoURL;    //视频地址
        public string AudioURL;    //音频地址
        public string ImgURL;    //图片地址
        public string MusicId;    //歌曲ID（MusicId与AudioURL只需要传一个）
        public string TemplateId;    //模板ID
        public string Describ;      //作品描述
        public string Name;      //作品名称
        public string CreativeTheme;      //作品所属创作主类
    }
    #endregion

    #region 获取作品App Face, Eye, 3d娃娃的采集数据
    public class GetH5WorkAppData
    {
        public string InfantId;    //宝宝ID
        /// <summary>
        /// Despite its name, Id carries the course ID, per its comment.
        /// </summary>
        public string Id;   //课程Id
    }
    #endregion

    #region 获取课程下的avatar作品等级  HttpManager.Instance.GetCourseDrawArList
    public class GetCourseDrawArList
    {
        public string InfantId; // 宝宝id
    }
    #endregion

    #region 修改页删除接口

    public class MyArtWorkDelete
    {
   	    // 作品Id
        public int Id;
    }
    #endregion

    #region 封面页作品获奖情况 HttpManager.Instance.CheckApplicationTips
    public class CheckApplicationTips
    {
        /// <summary>
        /// AccountId is sent together with the child and organization IDs.
        /// </summary>
        public int AccountId;

        // 宝宝id
        public int InfantId;

        // 机构id
        public int OrganId;
    }

    #endregion

    #region CheckReciveCourse
    /// <summary>
    /// Carries only the child ID, the same as ReciveCourse below.
    /// </summary>
    public class CheckReciveCourse
    {
        public int InfantId;         //宝宝ID
    }
    #endregion 

    #region ReciveCourse
    public class ReciveCourse
    {
        public int InfantId;         //宝宝ID
    }
    #endregion
    #endregion
}
