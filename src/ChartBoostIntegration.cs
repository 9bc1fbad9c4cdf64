using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Для интеграции с ChartBoostIntegration
/// </summary>
public class ChartBoostIntegration : MonoBehaviour
{
	static public ChartBoostIntegration Instance;
	
	public static Func<bool> IsInGarageAndNotLoading;
	
	#region Standard methods.
	
	IEnumerator Start()
	{
		if(ValterixSettings.marketVendor == ValterixSettings.MarketVendor.GooglePlay)
		{
		Instance = this;
		DontDestroyOnLoad( this.gameObject );
			
			yield return new WaitForSeconds(2);
			
			ChartBoostAndroid.init( "YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
			
			// После запуска класса, мы проверяем кэш
			InvokeRepeating("CheckInterstitialCache", 10, 10);
			InvokeRepeating("CheckMoreAppsCache", 10, 10);
		}
	}
	
	public bool RaiseIsInGarageAndNotLoading()
	{
		if(IsInGarageAndNotLoading != null)
		{
			return IsInGarageAndNotLoading();	
		}
		
		return false;
	}
	
	public bool CheckInterstitialCache()
	{
		if(RaiseIsInGarageAndNotLoading())
		{
		// Проверяем, есть ли в кэше реклама в виде картинки полностью занимающая экран
		bool cached = ChartBoostAndroid.hasCachedInterstitial();
		// Если картинки нет в кэше, то загрузить в кэш.
		
		// Если реклама срабывает по событию, то можно и пихнуть в  метод отображения картинки, у этого метода кэш
		// проверяется автоматически.
		if (cached == false) { ChartBoostAndroid.cacheInterstitial();}
		// Если крутим автоматически, то как бы пихаем в лог для информации.
		Debug.Log("CheckInterstitialCache " + (cached = ChartBoostAndroid.hasCachedInterstitial()));
		return cached;
		}
		
		return false;
	}
	
	public bool CheckMoreAppsCache()
	{
		if(RaiseIsInGarageAndNotLoading())
		{
		// Проверяем, есть ли в кэше реклама в виде панельки с предложением разных игр
		bool cached2 = ChartBoostAndroid.hasCachedMoreApps();
		// Если панели нет в кэше, то загрузить в кэш.
		if (cached2 == false) { ChartBoostAndroid.cacheMoreApps();}
		// Если крутим автоматически, то как бы пихаем в лог для информации.
		Debug.Log("CheckMoreAppsCache " + (cached2 = ChartBoostAndroid.hasCachedMoreApps()));
		
		return cached2;
		}
		
		return false;
		
	}
	
	#endregion
	
	public void ShowInterstitial()
	{
		MonoBehaviour.print("TOLSTA ShowInterstitial");
		// Если есть в кэше, то показать.
		if(CheckInterstitialCache())
		{
			ChartBoostAndroid.showInterstitial();	
		}
	}
	
	public void ShowMoreApps()
	{
		MonoBehaviour.print("TOLSTA ShowMoreApps");
		if(CheckMoreAppsCache())
		{
			ChartBoostAndroid.showMoreApps();	
		}
	}
	
	#region Событийные методы.
	
	// Подписываемся на все события высылаемые нашей прокладкой.
	void OnEnable()
    {
        ChartBoostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
        ChartBoostAndroidManager.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
		ChartBoostAndroidManager.didFailToLoadMoreAppsEvent += didFailToLoadMoreAppsEvent;
        ChartBoostAndroidManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitialEvent;
    }
	
	// Отписка.
	void OnDisable()
    {
        ChartBoostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitialEvent;
        ChartBoostAndroidManager.didFinishMoreAppsEvent -= didFinishMoreAppsEvent;
		ChartBoostAndroidManager.didFailToLoadMoreAppsEvent -= didFailToLoadMoreAppsEvent;
        ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= didFailToLoadInterstitialEvent;
    }
	
	// Пойман сигнал. Параметром может быть локация Main Menu или Level Complete
    void didFinishInterstitialEvent( string param )
    {
        Debug.Log( "didFinishInterstitialEvent: " + param );
    }
	
	void didFinishMoreAppsEvent( string param )
    {
        Debug.Log( "didFinishMoreAppsEvent: " + param );
    }
	
	void didFailToLoadMoreAppsEvent()
    {
        Debug.Log( "didFailToLoadMoreAppsEvent");
    }
	
	void didFailToLoadInterstitialEvent()
    {
        Debug.Log( "didFailToLoadInterstitialEvent");
    }
	#endregion
}
