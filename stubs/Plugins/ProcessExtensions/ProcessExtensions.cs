// Stand-in for the ProcessExtensions library's ParentProcess(): the process that started a given
// process. The parent's id is read from the operating system's process table (/proc/<id>/stat, field
// 4); where there is no such table, or the parent has already exited, the answer is null.
using System.Diagnostics;
using System.IO;

namespace ProcessExtensions
{
    public static class ProcessParentExtensions
    {
        public static Process ParentProcess(this Process process)
        {
            string stat = "/proc/" + process.Id + "/stat";
            if (!File.Exists(stat)) return null;
            string text = File.ReadAllText(stat);
            // "pid (command name) state ppid ...": the command name may hold spaces and parentheses.
            string[] fields = text.Substring(text.LastIndexOf(')') + 2).Split(' ');
            if (fields.Length < 2 || !int.TryParse(fields[1], out int parentId) || parentId <= 0) return null;
            try
            {
                return Process.GetProcessById(parentId);
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }
    }
}
