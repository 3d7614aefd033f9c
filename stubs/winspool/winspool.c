/* Stand-in for the Windows print spooler (Winspool.drv), for development and tests on this
 * machine only. alleZo calls SetDefaultPrinter through [DllImport("Winspool.drv")] in
 * retornarImpressoraPadrao; alleZo.csproj builds this file with gcc as libWinspool.drv.so beside
 * alleZo.dll, the name under which Mono finds it. There are no printers here: the name given
 * becomes the default printer by being written, alone, to the file winspool-impressora-padrao.txt
 * in the current folder (replaced on each call). The DllImport has no CharSet, so Mono passes the
 * name as a UTF-8 char*; the BOOL answer is an int, nonzero (TRUE) once the name is recorded.
 * As on Windows, a NULL or empty name leaves the default printer as it is.
 */
#include <stdio.h>

int SetDefaultPrinter(const char *impressora)
{
    FILE *arquivo;
    if (impressora == NULL || impressora[0] == '\0')
        return 1;
    arquivo = fopen("winspool-impressora-padrao.txt", "w");
    if (arquivo == NULL)
        return 0;
    fputs(impressora, arquivo);
    return fclose(arquivo) == 0;
}
