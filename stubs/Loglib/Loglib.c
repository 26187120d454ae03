/*
 * Stand-in for the native logging library Loglib.dll that TSWrapper.LogLib calls. Built with the
 * machine's cc as libLoglib.so, which Mono loads for "Loglib.dll". It offers the two functions the
 * appender calls: StartLogger opens the output (the file named by the environment variable
 * LOGLIB_OUT, else standard error) and LogMessage writes one line per message with its severity.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static FILE *output;

static const char *const severities[] = { "ERROR", "WARN", "INFO", "DEBUG" };

int StartLogger(const char *commandLine)
{
    const char *path = getenv("LOGLIB_OUT");
    (void)commandLine; /* no LogLib.ini filtering rules here */
    if (output != NULL && output != stderr)
        fclose(output);
    output = path != NULL && *path != '\0' ? fopen(path, "a") : NULL;
    if (output == NULL)
        output = stderr;
    return 0;
}

/* The text is used as a printf format, as the caller escapes '%' to "%%"; args stays unused. */
static void write_line(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vfprintf(output, format, args);
    va_end(args);
}

void LogMessage(int severity, const char *format, void *args)
{
    (void)args;
    if (output == NULL)
        output = stderr;
    fprintf(output, "[LogLib %s] ", severities[severity >= 0 && severity <= 3 ? severity : 3]);
    write_line(format);
    fputc('\n', output);
    fflush(output);
}
