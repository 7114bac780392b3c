/*
 * The data an item needs to be kept as a favorite: module type, title, description, content,
 * publication time, content and favicon addresses, host, and the site's display name.
 */
using System;
using MySites.Core.Entities;

namespace MySites.Core.Interfaces
{
    public interface IFavoritable
    {
        ModuleType ModuleType { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        string Content { get; set; }
        DateTime PubDateTime { get; set; }
        Uri ContentUrl { get; set; }
        Uri FaviconUrl { get; set; }
        string Host { get; set; }
        string SiteDisplayName { get; set; }
    }
}
