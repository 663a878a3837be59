# Shell integration for the terminal panel's PowerShell sessions, dot-sourced at start. It marks the
# prompt, the end of the prompt, the start of a command and its end with the exit code (OSC 133 A, B,
# C and D) and reports the current folder (OSC 7), so the panel can tell when a command runs and
# finishes and where the shell is.
if ($Global:__TerminalIntegration) { return }
$Global:__TerminalIntegration = $true
$Global:__TerminalCommandRan = $false
$Global:__TerminalOriginalPrompt = $function:prompt

function Global:__TerminalOsc([string]$Body) { "$([char]0x1b)]$Body$([char]0x07)" }

function Global:prompt {
    $ok = $global:?
    $code = $Global:LASTEXITCODE
    $marks = ''
    if ($Global:__TerminalCommandRan) {
        $exit = if ($ok) { 0 } elseif ($code) { $code } else { 1 }
        $marks += __TerminalOsc "133;D;$exit"
        $Global:__TerminalCommandRan = $false
    }

    if ($PWD.Provider.Name -eq 'FileSystem') {
        # C:\My Files becomes /C:/My%20Files.
        $path = $PWD.ProviderPath -replace '%', '%25' -replace ' ', '%20' -replace '\\', '/'
        if (-not $path.StartsWith('/')) { $path = '/' + $path }
        $marks += __TerminalOsc "7;file://$([Environment]::MachineName)$path"
    }

    $text = & $Global:__TerminalOriginalPrompt
    $Global:LASTEXITCODE = $code
    "$marks$(__TerminalOsc '133;A')$text$(__TerminalOsc '133;B')"
}

# The command starts once the line is read (the line editor's own reader is wrapped); a blank line
# runs nothing.
if (Test-Path Function:\PSConsoleHostReadLine) {
    $Global:__TerminalOriginalReadLine = $function:PSConsoleHostReadLine
    function Global:PSConsoleHostReadLine {
        $line = & $Global:__TerminalOriginalReadLine
        if ($line.Trim().Length -gt 0) {
            $Global:__TerminalCommandRan = $true
            [Console]::Write((__TerminalOsc '133;C'))
        }
        $line
    }
}
