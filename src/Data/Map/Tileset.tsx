<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" name="Tileset" tilewidth="16" tileheight="16" tilecount="0" columns="0">
 <grid orientation="orthogonal" width="1" height="1"/>
</tileset>
