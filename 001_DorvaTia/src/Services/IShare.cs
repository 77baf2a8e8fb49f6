/*
 * Contract for sharing a link and then invoking a parameterless callback.
 */
using System;
namespace DorvaTia.Services
{
    public interface IShare
    {
        void Share(string link, Action callback);
    }
}
