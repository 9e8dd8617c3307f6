/*
 * Delegate type for handlers that receive a sender and SearchArticleEventArgs.
 */
using LearningCenterApp.EventArguments;
using System;

namespace LearningCenterApp.Delegate
{
    public delegate void SearchArticleEventHandler(object sender, SearchArticleEventArgs e);
}
