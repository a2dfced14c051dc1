/* Stand-in for kernel32's WOW64 file system redirection calls, for hosts without Windows.
   Nothing is redirected here, so both calls succeed and the old value is 0. */

int Wow64DisableWow64FsRedirection(void **oldValue)
{
    *oldValue = 0;
    return 1;
}

int Wow64RevertWow64FsRedirection(void *oldValue)
{
    return 1;
}
