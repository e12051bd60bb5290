/*
 * Holds the state shared by every part of this partial handler, including the session's cache
 * manager.
 */
using System;
using Weldefen.Coolendar2Api.DataContracts;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Client.Works;

namespace Weldefen.Coolendar2Api.Client
{
    partial class SessionWorkHandler : WorkHandler
    {
        private Exception Exception { get; set; }
        private SessionCacheManager cacheManager;
    }
}
