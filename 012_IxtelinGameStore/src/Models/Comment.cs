/*
 * Defines the data model for game reviews and replies. Two enums name a comment's kind and a
 * reader's usefulness mark. The bindable Comment class stores every property in a private field
 * through the base class's Set helper, and Clone copies a comment field by field so the copy can
 * be edited apart from the original.
 */
using System;
using Ixtelin.WPF.Library;
using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum CommentTypes
    {
        /// <summary>
        /// Review is 0, so a Comment whose Type was never set reads as a review.
        /// </summary>
        Review = 0,
        Comment = 1,
    }

    public enum CommentUsefulMarks
    {
        /// <summary>
        /// Unmark is 0, the default value, so a comment with no mark assigned reads as unmarked.
        /// </summary>
        Unmark = 0,
        Useful = 1,
        Unuseful = 2,
    }

    /// <summary>
    /// A review of a game (ParentID below 1) or a reply to one, with the marks readers gave it.
    /// </summary>
    public class Comment : ObservableObject
    {
        private int _id;
        public int ID { get { return _id; } set { Set(ref _id, value); } }

        private Game _game;
        public Game Game { get { return _game; } set { Set(ref _game, value); } }

        private DateTime _updateTime;
        public DateTime UpdateTime { get { return _updateTime; } set { Set(ref _updateTime, value); } }

        private string _title;
        public string Title { get { return _title; } set { Set(ref _title, value); } }

        /// <summary>
        /// Rating is a plain int, and the setter does not check it against any range.
        /// </summary>
        private int _rating;
        public int Rating { get { return _rating; } set { Set(ref _rating, value); } }

        private string _content;
        public string Content { get { return _content; } set { Set(ref _content, value); } }

        /// <summary>
        /// An int parent ID; GameStoreParameters.CommentParentIDNone (-1) is the library's value
        /// for no parent.
        /// </summary>
        private int _parentID;
        public int ParentID { get { return _parentID; } set { Set(ref _parentID, value); } }

        private CommentTypes _type;
        public CommentTypes Type { get { return _type; } set { Set(ref _type, value); } }

        private User _user;
        public User User { get { return _user; } set { Set(ref _user, value); } }

        private CommentUsefulMarks _usefulMark;
        public CommentUsefulMarks UsefulMark { get { return _usefulMark; } set { Set(ref _usefulMark, value); } }

        private bool _inappropriateMarked;
        public bool InappropriateMarked { get { return _inappropriateMarked; } set { Set(ref _inappropriateMarked, value); } }

        private int _usefulMarkCount;
        public int UsefulMarkCount { get { return _usefulMarkCount; } set { Set(ref _usefulMarkCount, value); } }

        private int _unusefulMarkCount;
        public int UnusefulMarkCount { get { return _unusefulMarkCount; } set { Set(ref _unusefulMarkCount, value); } }

        /// <summary>
        /// The copy is shallow. Game and User stay the same object references, so changing a
        /// property on the clone's Game also shows on the original, while assigning a new Game to
        /// the clone does not. Each value passes through the clone's setters.
        /// </summary>
        public Comment Clone()
        {
            return new Comment
            {
                ID = _id, Game = _game, UpdateTime = _updateTime, Title = _title, Rating = _rating, Content = _content,
                ParentID = _parentID, Type = _type, User = _user, UsefulMark = _usefulMark,
                InappropriateMarked = _inappropriateMarked, UsefulMarkCount = _usefulMarkCount, UnusefulMarkCount = _unusefulMarkCount
            };
        }
    }
}
