/*
 * Abstracts asynchronous saving and loading of text files by folder and file name, plus a
 * synchronous existence check.
 */
using System.Threading.Tasks;

namespace MileLia.Interface
{
    public interface IFileManager
    {
        Task SaveFile(string foldername, string filename, string text);
        Task<string> LoadFile(string foldername, string filename);
        bool IsFileExists(string foldername, string filename);
    }
}
