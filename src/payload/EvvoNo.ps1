# The payload's script, run by LannoDex.exe in its per-run folder.
Write-Output "EvvoNo runs in $PSScriptRoot"
exit 0
