#!/usr/bin/env python3
"""Writes the embedded string table that StringResolver reads: ImageResources' base name and the
names of its entries in ImageResources.resx, each at the byte offset its id gives.

Layout: an int16 key length (xor 20078) and the shared key, then per entry an int32 header (xor the
offset and 197608801; top bit set for one-byte characters, low 30 bits the byte count) and the
bytes, encoded in the form PayloadDecryptor.Transform takes. Usage: StringTable.py OUTPUT
"""
import struct, sys

KEY = b'Ame'
ENTRIES = [(-1624221157, 'ImageResources')] + [(i, 'Bmp%d' % n) for n, i in enumerate([
    -1624221129, -1624220979, -1624220988, -1624220967, -1624220951, -1624220932, -1624220944,
    -1624221053, -1624221037, -1624221024, -1624220849, -1624220833, -1624220824, -1624220803,
    -1624220815, -1624220901, -1624220889, -1624220872, -1624220725, -1624220714, -1624220704,
    -1624220683, -1624220789, -1624220772, -1624220758, -1624220742, -1624222644], 1)] + [
    (-1624220922, 'Icon')]


def encode(key, plain):
    seed = key[1]
    previous = ((len(plain) + 11) ^ (seed + 7)) & 0xFF
    generator = (key[0] | key[2] << 8) + (previous << 3)
    random = 0
    out = bytearray()
    for i, byte in enumerate(plain):
        if i % 2 == 0:
            generator = (generator * 214013 + 2531011) & 0xFFFFFFFF
            random = generator >> 16
        low = random & 0xFF
        random >>= 8
        cipher = byte ^ seed ^ ((previous + 3) & 0xFF) ^ low
        out.append(cipher)
        previous = cipher
    return bytes(out)


def main(path):
    table = bytearray(struct.pack('<h', len(KEY) ^ 20078) + KEY)
    for ident, text in sorted(ENTRIES, key=lambda entry: entry[0] ^ -1624224689):
        offset = ident ^ -1624224689
        data = text.encode('ascii')
        header = (0x80000000 | len(data)) ^ offset ^ 197608801
        entry = struct.pack('<I', header & 0xFFFFFFFF) + encode(KEY, data)
        if len(table) > offset:
            raise SystemExit('entry %d overlaps the one before it' % ident)
        table += bytes(offset - len(table)) + entry
    with open(path, 'wb') as stream:
        stream.write(table)


if __name__ == '__main__':
    main(sys.argv[1])
