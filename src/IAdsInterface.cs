/*
 * Callbacks an ad plugin reports, each with a message string.
 */
using UnityEngine;

//Ads Callback interface
public interface IAdsInterface {
	void OnAdsLoaded(string message);//广告加载成功
	void OnAdsFailed(string message);//广告加载失败
	void OnAdsWillCollapse(string message);//广告收起之前
	void OnAdsCollapsed(string message);//广告收起之后
	void OnAdsExpanded(string message);//广告展开
	void OnAdsClicked(string message);//广告被点击
	void OnRewarded(string message);//给予用户奖励
}
