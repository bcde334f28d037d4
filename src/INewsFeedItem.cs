/*
 * Contract for news feed entries: their object, metadata, event type and time, and how they add
 * themselves.
 */
using System;
using UnityEngine;

public interface INewsFeedItem
{
    void AddToFeed(NewsFeed feed);

    GameObject NewsGameObject { get; }

    NewsMetaData MetaData { get; }

    NewsEvent.eEventType EventType { get; }

    DateTime Time { get; set; }
}
