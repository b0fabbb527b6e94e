/* Stand-in for the two Windows functions the library calls (Windows is not here), mapped for Mono by
   src/r2ReportingController.dll.config: shlwapi.dll IsOS (ordinal 437) and user32.dll
   LoadKeyboardLayout. It answers as a workstation that is not a server. */

/* No OS_* query holds: not a server, nor any other edition asked about. */
int IsOS(int os)
{
    return 0;
}

/* Returns the layout handle (low word: the language id, e.g. 0x040d for "0000040d"). */
long LoadKeyboardLayout(const char *klid, unsigned int flags)
{
    long lang = 0;
    for (; *klid; klid++)
        lang = lang * 16 + (*klid <= '9' ? *klid - '0' : (*klid | 32) - 'a' + 10);
    lang &= 0xffff;
    return lang << 16 | lang;
}
