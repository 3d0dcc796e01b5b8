using UnityEngine;

public class UIScan1 : MonoBehaviour {
	int PageMove = 0;
	float ScanPosY;//(G动图初始位置为镜头中心)
	bool ScanOk = false;                                              //是否扫描到二维码
	// Use this for initialization
	void Start () {
		ScanPosY = GameObject.Find ("ScanImg").transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		//G动图再没扫描到二维码并且限定时间内做上进轨迹运动
		if(PageMove < Screen.width && ScanOk == false)
		{
			GameObject.Find("ScanImg").transform.Translate(0, -Screen.height / 100, 0);//实际运动为10换成屏幕百分比
			PageMove++;
			// Every 30 frames the image snaps back. With integer division, a screen height of 1080
			// gives steps of 10, so it travels 300 units.
			if(PageMove >= 30)
			{
				PageMove = 0;
				Transform scanImg = GameObject.Find("ScanImg").transform;
				scanImg.position = new Vector3(scanImg.position.x, ScanPosY, scanImg.position.z); //回到镜头中心
			}
		}
	}
}
