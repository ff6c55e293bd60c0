using Enterprise.Common.Utilities;

namespace Enterprise.Updater.Tasks
{
    /// <summary> Предполагается, что классы, его реализующие, собирают базы антиспама. </summary>
    public interface IAntispamCompiler
    {
        /// <summary> Метод сборки баз антиспама, возвращающий директорию с артефактами. </summary>
        /// <param name="source"> Директория с исходными базами антиспама. </param>
        /// <param name="destination"> Директория, в которой лежат артефакты сборки. </param>
        /// <returns> Директория с артефактами сборки баз. </returns>
        TemporaryDirectory CompileBases(string source, string destination);
    }
}
