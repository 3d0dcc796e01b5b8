// Part of the stand-in for the app's web API: the data of the search, news and "me" list routes
// (collections, likes, comments, what a news item and a work add for them).
using System.Collections.Generic;

namespace Server
{
    public sealed partial class Store
    {
        // What the children collected and liked (Type 0 a work, 1 a news item), and the comments on works and news.
        public List<Collection> Collections { get; set; } = new List<Collection>();
        public List<Collection> Likes { get; set; } = new List<Collection>();
        public List<Comment> Comments { get; set; } = new List<Comment>();

        // The highest row Id a collection or like has had: a row taken back never lends its Id to a new one.
        public int LastCollectionId { get; set; }
    }

    public sealed class Collection
    {
        public int Id { get; set; }
        public int InfantId { get; set; }
        public int Type { get; set; }
        public int ContentId { get; set; }
        public string AddDateTime { get; set; }
    }

    // ContentType 0 a work, 1 a news item; ToInfantId 0: to no child (a comment on news).
    public sealed class Comment
    {
        public int Id { get; set; }
        public int ContentId { get; set; }
        public int ContentType { get; set; }
        public int FromInfantId { get; set; }
        public int ToInfantId { get; set; }
        public string Text { get; set; }
        public string Date { get; set; }
        public bool Read { get; set; }
    }

    public sealed partial class News
    {
        public string Thumb { get; set; } = ""; // an object storage key
        public string Intro { get; set; } = "";
        public string EditDate { get; set; } = "";
    }

    public sealed partial class Work
    {
        // The child was told (in its works list) that the work joined the creative library.
        public bool LibraryTipRead { get; set; }
    }
}
