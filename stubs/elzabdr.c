/* Stand-in for the Elzab printer's native driver library (elzabdr, a device that cannot be had
 * here), built to libelzabdr.so by the program's build. Only the calls that src/Printers/Elzab.cs
 * makes while connecting and printing. It answers like a working, idle printer, numbers the
 * receipts it closes and writes every call to the printout journal that the Posnet and Thermal
 * stand-ins write to (stubs/PrintoutJournal.cs). Every call returns 0 on success. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

static int connected;
static int receipt_open;
static int last_receipt_number;

static int journal(const char *format, ...)
{
    const char *dir = getenv("TMPDIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/pelnerel-printout.txt", dir ? dir : "/tmp");
    FILE *file = fopen(path, "a");
    if (!file)
        return 1;
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(file, "%s Elzab: ", stamp);
    va_list args;
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fputc('\n', file);
    fclose(file);
    return 0;
}

int CommunicationInit(int port, int speed, int timeout)
{
    connected = 1;
    return journal("connect COM%d %d", port, speed);
}

int CommunicationInit2(const char *host, int port, int timeout)
{
    connected = 1;
    return journal("connect %s:%d", host, port);
}

int CommunicationEnd(void)
{
    if (connected)
        journal("disconnect");
    connected = 0;
    return 0;
}

int pWriteECRCashierCode(int register_number, const char *cashier)
{
    return connected ? journal("register %d, cashier %s", register_number, cashier) : 1;
}

int pReceiptPurchaserNIP(const char *nip)
{
    return connected ? journal("NIP %s", nip) : 1;
}

int ReceiptBegin(void)
{
    if (!connected)
        return 1;
    receipt_open = 1;
    return journal("begin");
}

int pReceiptItemEx(int sale, const char *name, int rate, int message, int quantity, int mp, const char *unit, int price)
{
    if (!receipt_open)
        return 1;
    /* The quantity has mp decimal places: 750 with 3 places is 0.750. */
    int scale = 1;
    for (int i = 0; i < mp; i++)
        scale *= 10;
    if (mp > 0)
        return journal("line %s x %d.%0*d rate %d price %d", name, quantity / scale, mp, quantity % scale, rate, price);
    return journal("line %s x %d rate %d price %d", name, quantity, rate, price);
}

int pFillLines(int number, const char *line, int *free_lines)
{
    *free_lines = 20;
    return receipt_open ? journal("footer line %d: %s", number, line) : 1;
}

static int end_receipt(const char *discount)
{
    if (!receipt_open)
        return 1;
    receipt_open = 0;
    last_receipt_number++;
    return journal("end%s; receipt closed, number %d", discount, last_receipt_number);
}

int ReceiptEnd(int discount)
{
    return end_receipt("");
}

int ReceiptEndEx(int discount, int type)
{
    char text[64];
    snprintf(text, sizeof text, ", discount %d type %d", discount, type);
    return end_receipt(text);
}

int ReceiptCancel(void)
{
    receipt_open = 0;
    return journal("receipt cancelled");
}

int xReceiptNumber(void)
{
    return last_receipt_number;
}

int xDailyReportNumber(void)
{
    return 0;
}
