/*
 * Declares uploading a document's content stream along with its metadata, reporting success as a
 * bool. It also declares listing a user's documents; that method takes no parameter, so the
 * implementation must work out which user.
 */
using PELRAFEN.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace PELRAFEN.Services.Documentos
{
    public interface IDocumentosService
    {
        Task<bool> UploadFileAsync(Stream filestreamLocal, Documento documento);
        Task<List<Documento>> GetDocumentosByUserId();

    }
}
