/*
 * Stand-in for the Windows system library shell32.dll, which is missing on Linux: only
 * SHChangeNotify, by which the exercise editor (012) tells the Windows shell that file
 * associations changed. There is no such shell here, so the notice goes nowhere. Mono loads it as
 * libshell32.so from the directory of the calling assembly (built there by the test project).
 */
void SHChangeNotify(int eventId, unsigned int flags, void *item1, void *item2)
{
}
