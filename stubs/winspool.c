/* Stand-in for the Windows spooler API of winspool.drv, built as libwinspool.drv.so.
   AddPrinter hands the queue on to the stand-in cscript (prnmngr.vbs -a), which keeps the rules
   and the state, and turns its "Error N" refusal into errno for Marshal.GetLastWin32Error. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

/* the leading fields of PRINTER_INFO_2, the only ones read */
typedef struct
{
    char *pServerName;
    char *pPrinterName;
    char *pShareName;
    char *pPortName;
    char *pDriverName;
} PRINTER_INFO_2;

void *AddPrinter(const char *server, unsigned int level, PRINTER_INFO_2 *info)
{
    char output[4096] = "";
    size_t length = 0;
    ssize_t n;
    int fds[2];
    pid_t pid;
    char *error;

    if (level != 2 || pipe(fds) != 0)
    {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return NULL;
    }
    pid = fork();
    if (pid == 0)
    {
        dup2(fds[1], 1);
        close(fds[0]);
        execlp("cscript", "cscript", "prnmngr.vbs", "-a", "-p", info->pPrinterName,
               "-m", info->pDriverName, "-r", info->pPortName, (char *)NULL);
        _exit(127);
    }
    close(fds[1]);
    while ((n = read(fds[0], output + length, sizeof output - 1 - length)) > 0)
        length += n;
    close(fds[0]);
    if (pid > 0)
        waitpid(pid, NULL, 0);

    error = strstr(output, "Error ");
    if (pid < 0 || length == 0 || error != NULL)
    {
        errno = error != NULL ? atoi(error + 6) : 87;
        return NULL;
    }
    return (void *)1; /* any non-null handle */
}

int ClosePrinter(void *printer)
{
    return 1;
}
