/*
 * Stand-in, not the real program: one small native program that takes the place of the table's
 * outside programs (TriInput, WinTouchDriver, TelremexApp, ScreenRotator, FreeVK, DisplaySwitch)
 * and, for the watcher's runs, TBLstarter. build.sh builds a copy under each name.
 * Each copy appends its name and arguments to stubs.log in its working folder. ScreenRotator exits
 * after about a second, as a rotation does; the others run until killed.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    const char *name = strrchr(argv[0], '/');
    name = name ? name + 1 : argv[0];

    FILE *log = fopen("stubs.log", "a");
    if (log)
    {
        fputs(name, log);
        for (int i = 1; i < argc; i++)
            fprintf(log, " %s", argv[i]);
        fputc('\n', log);
        fclose(log);
    }

    if (strcmp(name, "ScreenRotator.exe") == 0)
    {
        sleep(1);
        return 0;
    }
    for (;;)
        pause();
}
