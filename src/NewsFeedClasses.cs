/*
 * Two kinds of news feed entries share one interface: an ad and a text item. The ad item takes its
 * texture and link from AdManager when it is constructed. The text item reads its time, text and
 * metadata from a wrapped NewsEvent. In both, AddToFeed asks the NewsFeed to build the display
 * object and keeps the returned GameObject. CompareTo compares the other item's time against this
 * one, which sorts newest first.
 */
using UnityEngine;
using System;

public class NewsFeedAdItem : INewsFeedItem, IComparable
{
    public NewsFeedAdItem()
    {
        AdManager.ClickableAd newsFeedAd = AdManager.Instance.GetNewsFeedAd();
        m_texture = newsFeedAd.m_texture;
        m_link = newsFeedAd.m_link;
    }

    public void AddToFeed(NewsFeed feed)
    {
        m_gameObject = feed.AddNewsAd(m_texture, m_link);
    }

    /// <summary>
    /// Sorts in descending order: if this item is older, other.Time.CompareTo(Time) is positive, so
    /// this item sorts after the other.
    /// </summary>
    public int CompareTo(object obj) 
    {
        INewsFeedItem item = obj as INewsFeedItem;
        return item.Time.CompareTo(Time);
    }
    public GameObject NewsGameObject
    {
        get { return m_gameObject; }
    }
    public NewsMetaData MetaData
    {
        get { return m_metaData; }
    }

    public NewsEvent.eEventType EventType
    {
        get { return m_metaData.Type; }
    }
    public DateTime Time
    {
        get { return m_time; }
        set { m_time = value; }
    }
    private Texture2D m_texture;
    private string m_link;
    private GameObject m_gameObject;
    /// <summary>
    /// Defaults to the moment the ad item is created, which sets where it sorts among text items.
    /// </summary>
    private DateTime m_time = DateTime.Now;
    private NewsMetaData m_metaData = new NewsMetaData(NewsEvent.eEventType.Ad, "");
}

public class NewsFeedTextItem : INewsFeedItem, IComparable
{
    public NewsFeedTextItem(NewsEvent newsEvent, string header, string headerValue)
    {
        m_event = newsEvent;
        m_header = header;
        m_headerValue = headerValue;
    }
    public void AddToFeed(NewsFeed feed)
    {
        m_gameObject = feed.AddNewsText(this);
    }
    public int CompareTo(object obj) 
    {
        NewsFeedTextItem item = obj as NewsFeedTextItem;
        // Needs SortTime on both items to hold a value, because .Value is read directly; like the
        // ad item, this sorts the latest first.
        return item.SortTime.Value.CompareTo(m_event.m_sortTime.Value);
    }

    public GameObject NewsGameObject
    {
        get { return m_gameObject; }
    }
    public NewsMetaData MetaData
    {
        get { return m_event.m_metaData; }
    }
    public NewsEvent.eEventType EventType
    {
        get { return m_event.m_metaData.Type; }
    }
    public DateTime Time
    {
        get { return m_event.m_displayTime; }
        // The time belongs to the wrapped NewsEvent, so assignments through the interface are
        // ignored.
        set {}
    }
    public DateTime? SortTime
    {
        get { return m_event.m_sortTime; }
    }
    public string Text
    {
        get { return m_event.m_text; }
    }
    public NewsEvent Event
    {
        get { return m_event; }
    }
    public string m_headerValue;
    public string m_header;
    private GameObject m_gameObject;
    private NewsEvent m_event;
}
